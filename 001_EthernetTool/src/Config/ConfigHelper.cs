/*
 * Keeps two JSON settings files in a config folder: general settings and broadcast search
 * settings. The constructor writes default files when they are missing, then starts loading both
 * on background tasks. Getters return those load tasks, so callers share one cached object until a
 * save runs. Each save awaits the current object, changes fields on it, writes the whole object
 * back and starts a fresh load that replaces the cached task.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace EthernetTool.Config
{
    public class ConfigHelper
    {
        public const string CONFIG_DIR = "config";
        private const string CONFIG_CONFIG_PATH = "config.json";
        private const string Broadcast_CONFIG_PATH = "broadcast.json";
        /// <summary>
        /// Cached load tasks, reassigned after every save; an object taken from an older task also
        /// carries the saved changes, since saves mutate it before reloading.
        /// </summary>
        Task<FenrinixInternalConfig> loadConfigFileTask;
        Task<BroadcastConfig> loadBroadcastConfigFileTask;

        public ConfigHelper()
        {
            // Relative path, so the folder is created under the process's current directory.
            if (!Directory.Exists(CONFIG_DIR))
            {
                Directory.CreateDirectory(CONFIG_DIR);
            }

            var p = Path.Combine(CONFIG_DIR, CONFIG_CONFIG_PATH);
            if (!File.Exists(p))
            {
                FenrinixInternalConfig internalConfig = new FenrinixInternalConfig();
                internalConfig.Lang = "true";
                internalConfig.NetCard = new FenrinixInternalNetCardConfig();
                internalConfig.NetCard.SelectedNetCardName = "";
                internalConfig.NetCard.DeleteTemIp = "";
                internalConfig.FwPath = "";
                internalConfig.WebPath = "";
                internalConfig.ParamPath = "";
                internalConfig.Login = new FenrinixInternalLoginConfig();
                internalConfig.Login.UserName = "admin";
                internalConfig.Login.Pwd = "admin";
                internalConfig.SizeLimit = new FWSizeConfig();
                // Hex limits: 0xD000 is 53,248 and 0x4B000 is 307,200.
                internalConfig.SizeLimit.ParamMax = 0xD000;
                internalConfig.SizeLimit.WebMax = 0x4B000;
                internalConfig.IsAd = true;
                internalConfig.CustomTitle = "";
                var m = JsonConvert.SerializeObject(internalConfig,Formatting.Indented);
                File.WriteAllText(p, m);                
            }

            p = Path.Combine(CONFIG_DIR, Broadcast_CONFIG_PATH);
            // The constructor writes a file only when it is missing, so an existing file keeps its
            // values and doesn't gain new default fields.
            if (!File.Exists(p))
            {
                var config = new BroadcastConfig()
                {
                    Keyword = "FF010102",
                    LocalPort = 1901,
                    Port = 1901
                };
                var m = JsonConvert.SerializeObject(config, Formatting.Indented);
                File.WriteAllText(p, m);
            }

            // Loads start after both files exist, so the first read finds them unless they are
            // removed in between.
            loadConfigFileTask = LoadConfigAsync();
            loadBroadcastConfigFileTask = LoadBroadcastConfigAsync();
        }

        private Task<FenrinixInternalConfig> LoadConfigAsync()
        {
            // An unreadable file or invalid JSON faults the task, and the exception reaches
            // whoever awaits it, including the save methods.
            return Task.Run(() =>
            {
                var configObj = JsonConvert.DeserializeObject<FenrinixInternalConfig>(File.ReadAllText(Path.Combine(CONFIG_DIR, CONFIG_CONFIG_PATH)));
                return configObj;
            });
        }

        private Task<BroadcastConfig> LoadBroadcastConfigAsync()
        {
            return Task.Run(() =>
            {
                var configObj = JsonConvert.DeserializeObject<BroadcastConfig>(File.ReadAllText(Path.Combine(CONFIG_DIR, Broadcast_CONFIG_PATH)));
                return configObj;
            });
        }

        private void SaveInternlConfigFile(FenrinixInternalConfig configObj)
        {
            var m = JsonConvert.SerializeObject(configObj, Formatting.Indented);
            File.WriteAllText(Path.Combine(CONFIG_DIR, CONFIG_CONFIG_PATH), m);
        }

        private void SaveInternlBroadcastConfigFile(BroadcastConfig configObj)
        {
            var m = JsonConvert.SerializeObject(configObj, Formatting.Indented);
            File.WriteAllText(Path.Combine(CONFIG_DIR, Broadcast_CONFIG_PATH), m);
        }

        /// <summary>
        /// Every caller gets the same object instance until the next save replaces the task.
        /// </summary>
        public Task<FenrinixInternalConfig> GetConfigCoreAsync()
        {
            return loadConfigFileTask;
        }

        /// <summary>
        /// 保存语言配置
        /// </summary>
        /// <param name="lang"></param>
        /// <returns></returns>
        public async Task SaveLangConfigAsync(string lang)
        {
            var configObj = await GetConfigCoreAsync();
            configObj.Lang = lang;
            SaveInternlConfigFile(configObj);
            // The reload builds a new object from the file just written, and later callers get
            // that one.
            loadConfigFileTask = LoadConfigAsync();
        }

        /// <summary>
        /// 保存固件路径配置
        /// </summary>
        /// <param name="fwPath"></param>
        /// <returns></returns>
        public async Task SaveFwPathConfigAsync(string fwPath)
        {
            var configObj = await GetConfigCoreAsync();
            configObj.FwPath = fwPath;
            SaveInternlConfigFile(configObj);
            loadConfigFileTask = LoadConfigAsync();
        }

        /// <summary>
        /// 保存网页路径配置
        /// </summary>
        /// <param name="webPath"></param>
        /// <returns></returns>
        public async Task SaveWebPathConfigAsync(string webPath)
        {
            var configObj = await GetConfigCoreAsync();
            configObj.WebPath = webPath;
            SaveInternlConfigFile(configObj);
            loadConfigFileTask = LoadConfigAsync();
        }
        /// <summary>
        /// 保存参数路径配置
        /// </summary>
        /// <param name="paramPath"></param>
        /// <returns></returns>
        public async Task SaveParamPathConfigAsync(string paramPath)
        {
            var configObj = await GetConfigCoreAsync();
            configObj.ParamPath = paramPath;
            SaveInternlConfigFile(configObj);
            loadConfigFileTask = LoadConfigAsync();
        }

        /// <summary>
        /// 保存网卡配置
        /// </summary>
        /// <param name="networkCardName"></param>
        /// <param name="deleteTemIp"></param>
        /// <returns></returns>
        public async Task SaveNetCardConfigAsync(string networkCardName, string deleteTemIp)
        {
            var configObj = await GetConfigCoreAsync();
            // With no NetCard section in the file, both values are dropped but the file is still
            // rewritten.
            if (configObj.NetCard != null)
            {
                configObj.NetCard.SelectedNetCardName = networkCardName;
            }
            if (configObj.NetCard != null)
            {
                configObj.NetCard.DeleteTemIp = deleteTemIp;
            }
            SaveInternlConfigFile(configObj);
            loadConfigFileTask = LoadConfigAsync();
        }

        /// <summary>
        /// 保存登录配置
        /// </summary>
        /// <param name="username"></param>
        /// <param name="pwd"></param>
        /// <returns></returns>
        public async Task SaveLoginConfigAsync(string username, string pwd)
        {
            var configObj = await GetConfigCoreAsync();
            // As with NetCard, a missing Login section drops both values yet still rewrites the
            // file.
            if (configObj.Login != null)
            {
                configObj.Login.UserName = username;
            }
            if (configObj.Login != null)
            {
                configObj.Login.Pwd = pwd;
            }
            SaveInternlConfigFile(configObj);
            loadConfigFileTask = LoadConfigAsync();
        }

        public Task<BroadcastConfig> GetBroadcastConfigCoreAsync()
        {
            return loadBroadcastConfigFileTask;
        }

        /// <summary>
        /// Port and LocalPort are always replaced; a null keyword keeps the stored one.
        /// </summary>
        public async Task SaveBroadcastConfigConfigAsync(int port, int local_port, string keyword)
        {
            var configObj = await GetBroadcastConfigCoreAsync();
            configObj.Port = port;
            configObj.LocalPort = local_port;
            if (keyword != null)
            {
                configObj.Keyword = keyword;
            }
            SaveInternlBroadcastConfigFile(configObj);
            loadBroadcastConfigFileTask = LoadBroadcastConfigAsync();
        }

        private interface IExtendedConfigTask
        {
            Encoding Encoding { get; }
            Task<TOption> GetOption<TOption>()
                where TOption : class;
            Task SetOption<TOption>(TOption option)
                where TOption : class;
        }
    }
}
