namespace CyroTo.Models.APIResult
{
    /// <summary>
    /// Mqtt: 传输 / 心跳 / 状态 / 上下线 / 位置 / device命令 / 设备名称 /MAC地址/AT+
    /// </summary>
    public enum MqttFunc
    {
        /// <summary>
        /// Transmission is 0, so an unset MqttFunc reads as Transmission.
        /// </summary>
        Transmission = 0,
        Heart = 1,
        Edge = 2,
        MAC = 3,
        AT = 4,
        Position = 5,
        Device = 6,//用于透传params
    }



    /// <summary>
    /// 云端的AT指令
    /// </summary>
    /// <remarks>如果响应包量超过报文大小可能会出现解析异常</remarks>
    public enum MqttAppFunc
    {
        Status,
        Data,//设置属性响应用这个，query用status
    }

    /// <summary>
    /// 如果是上行订阅只对直连设备和程序上下发有效，下行订阅则指云端下发出去的预期的响应，但是云端并未作下行订阅预期，所以做无限制的订阅判断，以免上行订阅漏处理
    /// </summary>
    public enum MqttDirection
    {
        /// <summary>
        /// Up is 0, so an unset MqttDirection reads as Up.
        /// </summary>
        Up,
        Down,
    }
}
