// 替代品：代替外部的 MQTT 客户端库 MqttLib（本仓库没有它，也没有包源提供它）。
// 只有 WinMain 调用的成员；真正的 MQTT 通信交给 NuGet 包 MQTTnet 完成：
// 连接真实的 MQTT 服务器，按主题（可带 + 和 # 通配符）订阅，收到的每条消息都触发 PublishArrived。
using System;
using System.Buffers;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Protocol;

namespace MqttLib
{
    /// <summary>
    /// 服务质量等级
    /// </summary>
    public enum QoS
    {
        AtMostOnce = 0,
        AtLeastOnce = 1,
        ExactlyOnce = 2
    }

    /// <summary>
    /// 消息内容
    /// </summary>
    public class MqttPayload
    {
        public MqttPayload(byte[] buffer)
        {
            TrimmedBuffer = buffer ?? new byte[0];
        }

        public byte[] TrimmedBuffer { get; }
    }

    /// <summary>
    /// 收到的消息
    /// </summary>
    public class PublishArrivedArgs : EventArgs
    {
        public PublishArrivedArgs(string topic, MqttPayload payload, bool retained, QoS qos)
        {
            Topic = topic;
            Payload = payload;
            Retained = retained;
            QualityOfService = qos;
        }

        public string Topic { get; }
        public MqttPayload Payload { get; }
        public bool Retained { get; }
        public QoS QualityOfService { get; }
    }

    public delegate bool PublishArrivedDelegate(object sender, PublishArrivedArgs e);

    public interface IMqtt
    {
        bool IsConnected { get; }
        /// <summary>心跳间隔（秒），下次 Connect 时生效</summary>
        ushort KeepAliveInterval { get; set; }
        event PublishArrivedDelegate PublishArrived;
        /// <summary>连接服务器，连接不上时抛出异常</summary>
        void Connect(bool cleanStart);
        void Disconnect();
        void Subscribe(string topic, QoS qos);
    }

    public static class MqttClientFactory
    {
        /// <summary>
        /// 创建客户端，connectionString 形如 "tcp://host:port"
        /// </summary>
        public static IMqtt CreateClient(string connectionString, string clientId, string username, string password)
        {
            Uri uri = new Uri(connectionString);
            return new MqttNetClient(uri.Host, uri.Port > 0 ? uri.Port : 1883, clientId, username, password);
        }
    }

    /// <summary>
    /// 基于 MQTTnet 的实现。同步方法在线程池上等待异步调用，避免在 WPF 界面线程上死锁。
    /// </summary>
    internal class MqttNetClient : IMqtt
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);
        private readonly IMqttClient client = new MQTTnet.MqttClientFactory().CreateMqttClient();
        private readonly string host;
        private readonly int port;
        private readonly string clientId;
        private readonly string username;
        private readonly string password;

        public MqttNetClient(string host, int port, string clientId, string username, string password)
        {
            this.host = host;
            this.port = port;
            this.clientId = clientId;
            this.username = username;
            this.password = password;
            client.ApplicationMessageReceivedAsync += OnMessageReceived;
        }

        public bool IsConnected => client.IsConnected;

        public ushort KeepAliveInterval { get; set; } = 60;

        public event PublishArrivedDelegate PublishArrived;

        public void Connect(bool cleanStart)
        {
            MqttClientOptionsBuilder builder = new MqttClientOptionsBuilder()
                .WithTcpServer(host, port)
                .WithClientId(clientId)
                .WithCleanSession(cleanStart)
                .WithKeepAlivePeriod(TimeSpan.FromSeconds(KeepAliveInterval))
                .WithTimeout(Timeout);
            if (!string.IsNullOrEmpty(username))
            {
                builder = builder.WithCredentials(username, password);
            }
            MqttClientOptions options = builder.Build();
            Run(() => client.ConnectAsync(options, CancellationToken.None));
        }

        public void Disconnect()
        {
            Run(() => client.DisconnectAsync(new MqttClientDisconnectOptions(), CancellationToken.None));
        }

        public void Subscribe(string topic, QoS qos)
        {
            MqttClientSubscribeOptions options = new MqttClientSubscribeOptionsBuilder()
                .WithTopicFilter(topic, (MqttQualityOfServiceLevel)qos)
                .Build();
            Run(() => client.SubscribeAsync(options, CancellationToken.None));
        }

        private Task OnMessageReceived(MqttApplicationMessageReceivedEventArgs e)
        {
            MqttApplicationMessage msg = e.ApplicationMessage;
            PublishArrivedArgs args = new PublishArrivedArgs(msg.Topic, new MqttPayload(msg.Payload.ToArray()),
                msg.Retain, (QoS)msg.QualityOfServiceLevel);
            PublishArrived?.Invoke(this, args);
            return Task.CompletedTask;
        }

        private static void Run(Func<Task> action)
        {
            Task.Run(action).GetAwaiter().GetResult();
        }
    }
}
