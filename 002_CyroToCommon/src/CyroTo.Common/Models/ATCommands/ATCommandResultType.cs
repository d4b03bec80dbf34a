using System;

namespace CyroTo.Models.ATCommands
{
    /// <summary>
    /// AT A要求设备按Json格式上报响应，有3种可能：Query (内容为指令吗AT+XXX) 、OK (查询成功) 、ERR (查询错误)
    /// </summary>
    [Flags]
    public enum ATCommandResultType
    {
        OK=1,//设置成功
        ERR=2,//查询错误
        Query=4,//查询内容必定是AT+＋指令码

        /// <summary>
        /// Success is 5; HasFlag(Success) needs both bits, so test (x &amp; Success) != 0.
        /// </summary>
        Success=OK|Query,//成功
        All =OK | ERR | Query,//只用于 procPublish 时订阅
    }

}
