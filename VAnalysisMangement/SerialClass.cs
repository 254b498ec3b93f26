/*
 * Wraps one SerialPort for a device link that works in two receive modes. While forwarding is on,
 * the port's DataReceived handler drains whatever bytes are buffered and raises this class's
 * DataReceived with them. While forwarding is off, the bytes stay in the input buffer, so
 * SendCommand can poll for the reply after writing. setSerialPort must open the port first,
 * because both send methods return a failure value on a closed port.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;
using LogHelper;

namespace VAnalysisMangement
{
    /// <summary>
    /// 串口接收数据委托，bits 为本次读到的字节
    /// </summary>
    public delegate void SerialDataReceivedHandler(object sender, SerialDataReceivedEventArgs e, byte[] bits);

    /// <summary>
    /// 串口通信
    /// </summary>
    class SerialClass
    {
        private SerialPort m_Port = new SerialPort();
        private volatile bool m_bRecvEnabled = false;  //是否把接收的数据转发给 DataReceived

        public event SerialDataReceivedHandler DataReceived;

        public SerialClass()
        {
            // The handler is subscribed once here, so closing and reopening the port in
            // setSerialPort keeps the same handler.
            m_Port.DataReceived += Port_DataReceived;
        }

        /// <summary>
        /// 获取本机串口列表
        /// </summary>
        public string[] getSerials()
        {
            return SerialPort.GetPortNames();
        }

        /// <summary>
        /// 开启/关闭接收转发；关闭时数据留在缓冲区，由 SendCommand 读取
        /// </summary>
        public void EnableRecvDelegate(bool bEnable)
        {
            m_bRecvEnabled = bEnable;
        }

        /// <summary>
        /// 设置串口参数并打开串口
        /// </summary>
        public bool setSerialPort(string port, int baud, int dataBits, int stopBits)
        {
            try
            {
                // SerialPort throws if PortName is changed while the port is open, so an open port
                // is closed first; the Open call below then applies every setting.
                if (m_Port.IsOpen)
                {
                    m_Port.Close();
                }
                m_Port.PortName = port;
                m_Port.BaudRate = baud;
                m_Port.DataBits = dataBits;
                // The int is cast straight to StopBits: 1 gives One and 2 gives Two, but 0 gives
                // None, which SerialPort rejects with an exception that is logged here, so the
                // method returns false.
                m_Port.StopBits = (StopBits)stopBits;
                m_Port.Parity = Parity.None;
                m_Port.Open();
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteError("SerialClass.setSerialPort() Exception：", ex);
                return false;
            }
        }

        /// <summary>
        /// 发送命令，并在超时时间内等待应答，应答写入 receive，返回读到的字节数
        /// </summary>
        public int SendCommand(byte[] send, ref byte[] receive, int timeoutMs)
        {
            int nRead = 0;
            try
            {
                if (!m_Port.IsOpen)
                {
                    return 0;
                }
                // Bytes left over from earlier traffic are dropped so they are not taken as this
                // command's reply.
                m_Port.DiscardInBuffer();
                m_Port.Write(send, 0, send.Length);
                // The wait ends as soon as receive.Length bytes are buffered or timeoutMs passes.
                // For example, with a 10-byte receive array and only 4 bytes arriving before the
                // timeout, the method returns 4.
                Stopwatch sw = Stopwatch.StartNew();
                //等到缓冲区装满或超时
                while (sw.ElapsedMilliseconds < timeoutMs && m_Port.BytesToRead < receive.Length)
                {
                    Thread.Sleep(1);
                }
                // Read may return fewer bytes than asked for, so it is looped. Bytes beyond
                // receive.Length stay in the input buffer until the next DiscardInBuffer.
                while (nRead < receive.Length && m_Port.BytesToRead > 0)
                {
                    nRead += m_Port.Read(receive, nRead, receive.Length - nRead);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("SerialClass.SendCommand() Exception：", ex);
            }
            // This is 0 for a closed port or an exception before any read; if a later Read throws,
            // it is the count read so far.
            return nRead;
        }

        /// <summary>
        /// 发送字符串
        /// </summary>
        public bool SendData(string data)
        {
            try
            {
                if (!m_Port.IsOpen)
                {
                    return false;
                }
                m_Port.Write(data);
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteError("SerialClass.SendData() Exception：", ex);
                return false;
            }
        }

        private void Port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                if (!m_bRecvEnabled)
                {
                    return;
                }
                int len = m_Port.BytesToRead;
                if (len <= 0)
                {
                    return;
                }
                byte[] bits = new byte[len];
                len = m_Port.Read(bits, 0, len);
                // Read can return fewer bytes than BytesToRead reported, so the array is trimmed;
                // otherwise handlers would see trailing zero bytes.
                if (len < bits.Length)
                {
                    Array.Resize(ref bits, len);
                }
                DataReceived?.Invoke(this, e, bits);
            }
            catch (Exception ex)
            {
                Logger.WriteError("SerialClass.Port_DataReceived() Exception：", ex);
            }
        }
    }
}
