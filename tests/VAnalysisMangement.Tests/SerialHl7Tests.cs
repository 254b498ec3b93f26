/*
 * Exercises the path from raw analyser bytes to stored records. Frames are built as MLLP-wrapped
 * HL7 text, handed to HL7msg.Sc_DataReceived and read back through DBAccess.FindRecord. Join
 * resets the local database and the global device mode before each test, so both tests depend on
 * that shared static state. The first test runs through the real serial stack over a socat
 * pseudo-terminal pair, with a background thread acting as the analyser for the handshake and the
 * sync request. The second calls Sc_DataReceived directly to cover repeated check times, unknown
 * models, stray end markers and a missing language setting.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using RalviVex;
using Xunit;

namespace VAnalysisMangement.Tests
{
    /// <summary>
    /// 串口结果：SerialClass → HL7msg.Sc_DataReceived → RecvNewRcord → DBAccess.NewRecord → FindRecord，
    /// 连接方式同 WinMain（Line 模式）。分析仪由 socat 建的一对伪终端代替。
    /// </summary>
    public class SerialHl7Tests
    {
        /// <summary>一段：名称后跟 n 个以 '|' 结尾的字段（个数同 HL7msg 的解析函数），再跟 CR</summary>
        static string Seg(string name, int n, params (int pos, string val)[] fields)
        {
            var sb = new StringBuilder(name + "|");
            for (int i = 1; i <= n; i++)
            {
                // A position with no entry yields a default tuple whose null value appends
                // nothing, so Seg("X", 2, (2, "a")) gives "X||a|" followed by CR.
                sb.Append(fields.FirstOrDefault(f => f.pos == i).val).Append('|');
            }
            return sb.Append('\r').ToString();
        }

        /// <summary>一帧 0x0B … 0x1C 0x0D：MSH(19) PID(32) OBR(47)，每项一个 OBX(19)</summary>
        static byte[] Frame(string equipment, string chktime, string petname, params (string name, string result)[] items)
        {
            // Only the MSH model, the check time and the pet name vary between calls. The
            // remaining fixed fields are what the first test expects to read back, such as the
            // machine id, sample type and panel.
            string text = Seg("MSH", 19, (1, "^~\\&"), (2, "VELSARA"), (3, equipment), (6, chktime), (7, "1.0"), (8, "ORU^R01"), (10, "p"), (11, "2.3.1"), (12, "B60123"), (17, "ASCII"))
                + Seg("PID", 32, (3, "C1"), (5, "Canine"), (6, petname), (7, "Tom"), (9, "20300101000000"), (10, "F"))
                + Seg("OBR", 47, (3, "1"), (4, "VELSARA^VB50"), (7, chktime), (15, "Serum"), (17, "0"), (45, "P1"), (46, "L1"), (47, "3"));
            foreach (var it in items)
            {
                text += Seg("OBX", 19, (1, "1"), (2, "NM"), (4, it.name), (5, it.result), (6, "g/L"), (7, "25-40"), (8, "N"), (14, chktime), (18, "25"), (19, "40"));
            }
            // 0x0B opens the frame and 0x1C 0x0D closes it, following the MLLP wrapping around the
            // ASCII segment text.
            return new byte[] { 0x0B }.Concat(Encoding.ASCII.GetBytes(text)).Concat(new byte[] { 0x1C, 0x0D }).ToArray();
        }

        /// <summary>同 WinMain：Line 模式，hl7 的结果转给 m_db.NewRecord；本地库清空</summary>
        static (HL7msg hl7, DBAccess db) Join()
        {
            // Records are cleared so that each test's FindRecord sees only its own frames.
            // UseDevId "Line" selects the serial-line mode that WinMain uses.
            LocalDb.Ensure();
            LocalDb.ClearRecords();
            SysStaticObject.UseDevId = "Line";
            var hl7 = new HL7msg();
            var db = new DBAccess();
            hl7.PassDataBetweenForm += (s, e) => { };
            // Parsed records reach the database only through this subscription, so without it
            // FindRecord would return nothing.
            hl7.RecvNewRcord += db.NewRecord;
            return (hl7, db);
        }

        static bool WaitFor(Func<bool> cond)
        {
            // Polls up to 100 times at 50 ms, about five seconds in all. It then checks once more,
            // so a condition met during the last sleep still counts.
            for (int i = 0; i < 100 && !cond(); i++)
            {
                Thread.Sleep(50);
            }
            return cond();
        }

        [Fact]
        public void SerialLine_HandshakeThenSplitFramesAreStoredAndSyncIsSent()
        {
            var (hl7, db) = Join();
            var com = new SerialClass();
            com.DataReceived += hl7.Sc_DataReceived;
            int shown = 0; // 串口线程存完后转发的记录数，到 2 再查库，免得两线程同用一个连接
            hl7.PassDataBetweenForm += (s, e) => Volatile.Write(ref shown, ((System.Collections.Generic.List<RecordAllInfo>)s).Count);

            string id = Guid.NewGuid().ToString("N");
            string portA = Path.Combine(Path.GetTempPath(), "vam-pty-a-" + id), portB = Path.Combine(Path.GetTempPath(), "vam-pty-b-" + id);
            // socat links two raw, non-echoing pseudo-terminals at portA and portB. The program
            // opens A as its serial port, and the fake analyser uses B.
            var socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={portA} pty,raw,echo=0,link={portB}") { UseShellExecute = false });
            FileStream analyserIn = null, analyserOut = null;
            var heard = new StringBuilder();
            try
            {
                // The link files appear only once socat is running, so opening them earlier would
                // fail.
                Assert.True(WaitFor(() => File.Exists(portA) && File.Exists(portB)), "socat made no pty pair");
                // Reading and writing use separate streams with a buffer size of 1, so each write
                // reaches the terminal at once. analyserWrite takes a lock because both the
                // listener thread and the test thread write through it.
                analyserIn = new FileStream(portB, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
                analyserOut = new FileStream(portB, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
                var analyserWrite = new Action<byte[]>(b => { lock (analyserOut) { analyserOut.Write(b, 0, b.Length); analyserOut.Flush(); } });
                // 假分析仪：记下收到的文字，收到 MSG_CONNECT 即应答设备号
                var listener = new Thread(() =>
                {
                    var buf = new byte[256];
                    int n;
                    try
                    {
                        while ((n = analyserIn.Read(buf, 0, buf.Length)) > 0)
                        {
                            lock (heard)
                            {
                                heard.Append(Encoding.ASCII.GetString(buf, 0, n));
                                // A reply is sent only while everything heard so far is exactly
                                // MSG_CONNECT, which means the first handshake and only if no
                                // other text came before it.
                                if (heard.ToString() == "MSG_CONNECT")
                                {
                                    analyserWrite(Encoding.ASCII.GetBytes("MSG_CONNECTB60123END"));
                                }
                            }
                        }
                    }
                    catch (IOException)
                    {
                    }
                }) { IsBackground = true };
                listener.Start();

                // ConnectM：关转发，开口，握手，读到应答后开转发
                com.EnableRecvDelegate(false);
                Assert.True(com.setSerialPort(portA, 115200, 8, 1));
                byte[] pBuffer = new byte[64];
                // The 20-byte reply is MSG_CONNECT, the six-character device number and then END.
                // The rest of the 64-byte buffer stays zero, so the number is cut out by locating
                // END rather than by comparing the whole string.
                int nRead = com.SendCommand(Encoding.Default.GetBytes("MSG_CONNECT"), ref pBuffer, 200);
                string str = Encoding.Default.GetString(pBuffer);
                Assert.Equal(20, nRead);
                Assert.StartsWith("MSG_CONNECT", str);
                Assert.Equal("B60123", str.Substring("MSG_CONNECT".Length, str.IndexOf("END") - "MSG_CONNECT".Length));
                com.EnableRecvDelegate(true);

                // 第一帧分两次到达，随后第二帧
                byte[] first = Frame("VB50", "20310101100000", "Lucky", ("ALB", "30.5"), ("GLOB", "31.0"));
                analyserWrite(first.Take(first.Length / 2).ToArray());
                // The pause lets the first half be read on its own, so HL7msg must keep the
                // partial frame until the rest arrives.
                Thread.Sleep(200);
                analyserWrite(first.Skip(first.Length / 2).ToArray());
                analyserWrite(Frame("Vet B60", "20310101100500", "Max", ("TP", "62.0")));

                // The count is the size of the list passed with PassDataBetweenForm. The database
                // is queried only after both records have been forwarded.
                Assert.True(WaitFor(() => Volatile.Read(ref shown) == 2), "records not received");
                var recs = db.FindRecord("20310101000000", "20310102000000", null);
                // The test expects the newest check time first, so recs[1] is the frame that
                // arrived in two halves.
                Assert.Equal(new[] { "20310101100500", "20310101100000" }, recs.Select(r => r.obr.chktime));
                var rec = recs[1];
                // PID sex F is expected to come back as 雌性, and each OBX unit is expected to stay
                // with its result.
                Assert.Equal(("Lucky", "Tom", "雌性", "B60123", "Serum", "P1"), (rec.pid.petname, rec.pid.mastername, rec.pid.sex, rec.msh.machineid, rec.obr.swatchtype, rec.obr.PanelID));
                Assert.Equal(new[] { "ALB:30.5:g/L", "GLOB:31.0:g/L" }, rec.obxs.Select(o => o.tname + ":" + o.result + ":" + o.unit));
                Assert.Equal("TP", Assert.Single(recs[0].obxs).tname);

                // 同步按钮：把时间段发给分析仪
                string sync = "MSG_M_TIMESTAMP_" + 1924963200L.ToString("D10") + "_" + 1925049600L.ToString("D10");
                Assert.True(com.SendData(sync));
                // The sync text is matched as a suffix because heard also holds the earlier
                // handshake text.
                Assert.True(WaitFor(() => { lock (heard) { return heard.ToString().EndsWith(sync); } }), "sync request not received");
            }
            finally
            {
                // Cleanup runs even when an assertion fails. File.Delete does not throw if a link
                // is already gone.
                socat.Kill();
                socat.WaitForExit();
                analyserIn?.Dispose();
                analyserOut?.Dispose();
                File.Delete(portA);
                File.Delete(portB);
            }
        }

        [Fact]
        public void Frames_SameCheckTimeStoredOnce_UnknownAnalyserSkipped()
        {
            var (hl7, db) = Join();
            byte[] rec = Frame("DX-C30Vet", "20310202090000", "Lucky", ("ALB", "30.5"));

            // 同一检测时间：再到一次（内存中已有），清空列表后（同步时）又到一次（库中已有）
            hl7.Sc_DataReceived(null, null, rec);
            // The second call finds the record still in HL7msg's list. After ClearRecords, the
            // third call finds it only in the database. All three must leave exactly one record
            // with one result.
            hl7.Sc_DataReceived(null, null, rec);
            hl7.ClearRecords();
            hl7.Sc_DataReceived(null, null, rec);
            Assert.Single(Assert.Single(db.FindRecord("20310202090000", null, null)).obxs);

            // 未知型号的帧跳过；同一次读到的下一帧及之后的帧照存
            hl7.Sc_DataReceived(null, null, Frame("XY-900", "20310202100000", "Other", ("ALB", "1")).Concat(Frame("VB50", "20310202110000", "Next", ("ALB", "2"))).ToArray());
            // 线路噪声：没有起始字节的结束标记被丢掉，其后的帧照存
            hl7.Sc_DataReceived(null, null, new byte[] { 0x1C, 0x0D }.Concat(Frame("VB50", "20310202120000", "Later", ("ALB", "3"))).ToArray());
            // 没有选中的语言设置时照存
            SqlData.CreateInstance().ExecuteNonQuery("update t_Sys_Information set IsSelected=0 where Type=11");
            // The finally block reselects the 中文 row, so later tests again see a language selected
            // even if parsing throws.
            try
            {
                hl7.Sc_DataReceived(null, null, Frame("VB50", "20310202130000", "NoLang", ("ALB", "5")));
            }
            finally
            {
                SqlData.CreateInstance().ExecuteNonQuery("update t_Sys_Information set IsSelected=1 where Type=11 and ItemName='中文'");
            }
            // Ordinal sorting makes the check independent of the order the store returns. The
            // absence of "Other" shows the unknown model was skipped, and a single "Lucky" shows
            // no duplicate was stored.
            Assert.Equal(new[] { "Later", "Lucky", "Next", "NoLang" }, db.FindRecord("20310202000000", "20310203000000", null).Select(r => r.pid.petname).OrderBy(n => n, StringComparer.Ordinal));
        }
    }
}
