/*
 * Reassembles HL7 messages from bytes that arrive in chunks, parses them into records and
 * publishes the results through events. Sc_DataReceived appends each chunk to RawData.
 * Unpackmessage cuts every complete frame between a 0x0B start byte and a 0x1C 0x0D end pair into
 * RawStream and keeps the unfinished tail. Unpack then walks each frame segment by segment and
 * hands MSH, PID, OBR and OBX segments to their Get methods. All field parsing goes through
 * GetElement, which consumes the byte array in place one field at a time, so each Get method reads
 * a fixed count of fields in order and then drops a closing carriage return with IsCR.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VAnalysisMangement
{
    class HL7msg
    {
        /// <summary>
        /// Received bytes not yet cut into frames. Between calls it holds whatever follows the last
        /// complete frame, so a frame split across two chunks is joined when the rest arrives.
        /// </summary>
        private byte[] RawData = new byte[0];
        /// <summary>
        /// Frame bodies without their markers, filled by Unpackmessage and emptied by Unpack after
        /// it has parsed them.
        /// </summary>
        private List<byte[]> RawStream = new List<byte[]>();
        /// <summary>
        /// Every accepted record. Unpack checks new records against it by check time,
        /// PassDataBetweenForm is raised with this whole list, and ClearRecords empties it.
        /// </summary>
        private List<RecordAllInfo> Records = new List<RecordAllInfo>();

        /// <summary>
        /// Compared in Unpack with the first element of a segment to spot the header segment.
        /// </summary>
        private const string HL7_HEADER = "MSH";
        /// <summary>
        /// Field separator byte, the '|' character, searched for by GetElement.
        /// </summary>
        private const byte HL7_SEPERATOR = 0x7C;
        private const string HL7_COMPANY = "VELSARA";
        private const string HL7_EQUIPMENT = "VB50";
        private const string HL7_VERSIONID = "2.3.1";
        private const string HL7_CONTROLID = "p";
        private const string HL7_ORUR01 = "ORU^R01";
        private const string HL7_CHARACTER = "ASCII";
        private const string HL7_PID = "PID";
        private const string HL7_OBR = "OBR";
        private const string HL7_USI = "VELSARA^VB50";
        private const string HL7_OBX = "OBX";
        private const string HL7_ACKQ03 = "ACK^Q03";
        private const string HL7_MSAAE = "MSA|AE";

        /// <summary>
        /// Chooses the sex labels in GetPID: 1 gives English words, and any other value gives
        /// Chinese ones.
        /// </summary>
        public int m_Language = 0;
        #region 事件处理
        // 数据传递委托
        public event PassDataBetweenFormHandler PassDataBetweenForm;
        public event PassDataBetweenFormHandler ConnectDeviceSuccess;
        /// <summary>
        /// Raised once per newly accepted record, with the record as sender, before it is added to
        /// Records.
        /// </summary>
        public event PassDataBetweenFormHandler RecvNewRcord;
        #endregion
        #region 串口通信
        /// <summary>
        /// Appends the received chunk to RawData and at once tries to cut frames from the combined
        /// buffer; the sender and e arguments are not read.
        /// </summary>
        public void Sc_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e,byte[] bits)
        {
            try
            {
                int oldlen = RawData.Length;
                // RawData grows by the chunk length and the chunk is copied after the old bytes,
                // e.g. 3 held bytes plus a 5-byte chunk give an 8-byte buffer with the chunk
                // starting at index 3.
                Array.Resize<byte>(ref RawData, oldlen + bits.Length);
                Array.Copy(bits, 0, RawData, oldlen, bits.Length);
                Unpackmessage();

            }
            catch (Exception err)
            {
                LogHelper.Logger.WriteError("HL7msg.Sc_DataReceived() Exception：", err);
            }
        }

        /// <summary>
        /// Empties the record list and sends the now empty list through PassDataBetweenForm so
        /// listeners can show it.
        /// </summary>
        public void ClearRecords()
        {
            try
            {
                Records.Clear();
                PassDataBetweenForm(Records, null);
            }
            catch (Exception err)
            {
                LogHelper.Logger.WriteError("HL7msg.ClearRecords() Exception：", err);
            }
        }


        /// <summary>
        /// Scans RawData for frames: the latest 0x0B seen marks a start, and a 0x1C followed by
        /// 0x0D ends the frame begun there. For RawData 0B 41 42 1C 0D, head is 0, the end pair is
        /// found at i = 3, msglen = 3 - 0 - 1 = 2, the frame body is the two bytes between the
        /// markers, and tail becomes 5.
        /// </summary>
        public void Unpackmessage()
        {
            try
            {
                int head = -1, tail = 0;
                // The loop stops one byte early because each end test also reads RawData[i + 1]; a
                // lone final byte stays in the buffer for the next call.
                for (int i = 0; i < RawData.Length - 1; i++)
                {
                    if (RawData[i] == 0x0B)
                    {
                        // A later start byte replaces an earlier one, so bytes before the most
                        // recent start are left out of the frame.
                        head = i;
                        continue;
                    }
                    // An end marker with no start byte since the last message is noise and ends no
                    // message; it is dropped with the next message's bytes.
                    if (RawData[i] == 0x1C && RawData[i + 1] == 0x0D && head >= tail)
                    {
                        int msglen = i - head - 1;
                        byte[] msg = new byte[msglen];
                        Array.Copy(RawData, head + 1, msg, 0, msglen);
                        RawStream.Add(msg);
                        // tail points past the end pair; everything before it counts as consumed
                        // once the loop ends.
                        tail = i + 2;
                    }
                }
                // Bytes from tail on, a partial frame or nothing, are shifted to the front and
                // kept; when no frame was found tail is still 0 and the whole buffer is kept.
                int left = RawData.Length - tail;
                Array.Copy(RawData, tail, RawData, 0, left);
                Array.Resize<byte>(ref RawData, left);
                // Frames are parsed and listeners updated on every receive, even when no new frame
                // was completed.
                Unpack();

                // 处理完转发
                PassDataBetweenForm(Records, null);
            }
            catch (Exception err)
            {
                LogHelper.Logger.WriteError("HL7msg.Unpackmessage() Exception：", err);
            }
        }

        /// <summary>
        /// Turns each frame in RawStream into a RecordAllInfo. The frame is copied first because
        /// the segment parsers shrink the array they are given. Elements are read one at a time: a
        /// known segment name hands the rest of that segment to its parser, and any other non-empty
        /// element is skipped as a single field.
        /// </summary>
        public void Unpack()
        {
            try
            {
                for (int i = 0; i < RawStream.Count; i++)
                {
                    byte[] raw = new byte[RawStream[i].Length];
                    RawStream[i].CopyTo(raw, 0);
                    RecordAllInfo rcd = new RecordAllInfo();
                    while (raw.Length != 0)
                    {
                        string element = GetElement(ref raw);
                        if (element == HL7_HEADER)
                        {
                            rcd.msh = GetMSH(ref raw);
                            //识别设备型号
                            string eq1 = "Vet B60";
                            string eq2 = "DX-C30Vet";
                            // Any other equipment name skips this frame: no record is produced
                            // from it, and the next frame is still handled.
                            if (rcd.msh.equipment != HL7_EQUIPMENT && rcd.msh.equipment != eq1 && rcd.msh.equipment != eq2)
                            {
                                rcd = null;
                                break;
                            }
                        }
                        else if (element == HL7_PID)
                        {
                            rcd.pid = GetPID(ref raw);
                        }
                        else if (element == HL7_OBR)
                        {
                            rcd.obr = GetOBR(ref raw);
                        }
                        else if (element == HL7_OBX)
                        {

                            OBXInfo ob = GetOBX(ref raw);

                            string unit = ob.unit;
                            // Only these two units set unittype to 1; any other unit leaves it as
                            // OBXInfo sets it.
                            if (unit.Equals("g/dL") || unit.Equals("mg/dL"))
                            {
                                ob.unittype = 1;
                            }
                            rcd.obxs.Add(ob);
                        }
                        else if (String.IsNullOrEmpty(element))
                        {
                            // The element is empty either for an empty field or when no separator
                            // is left; in the second case GetElement consumes nothing, so without
                            // this break the loop would not end.
                            break;
                        }
                    }
                    // A frame with a rejected equipment name produces no record.
                    if (rcd == null)
                        continue;
                    //修改在并发量很大的情况下，可能数据会重复
                    bool isrecord = false;
                    // A record whose OBR check time equals that of a stored one counts as already
                    // received and is dropped, so the same frame arriving twice yields a single
                    // record.
                    foreach (RecordAllInfo record in Records)
                    {
                        if (record.obr.chktime == rcd.obr.chktime)
                        {
                            isrecord = true;
                            break;
                        }
                    }
                    if (!isrecord)
                    {
                        RecvNewRcord(rcd, null);
                        Records.Add(rcd);
                    }
                }
                // Cleared only after the loop completes; an exception skips this, so all frames
                // stay in RawStream and are parsed again on the next call.
                RawStream.Clear();
            }
            catch (Exception err)
            {
                LogHelper.Logger.WriteError("HL7msg.Unpack() Exception：", err);
            }
        }

        /// <summary>
        /// Reads the 19 fields after the segment name in fixed order, keeping the ones listed, then
        /// drops a closing carriage return. Positions count from the first field after the segment
        /// name. If parsing throws, the partly filled object is still returned.
        /// </summary>
        public MSHInfo GetMSH(ref byte[] pack)
        {
            MSHInfo msh = new MSHInfo();
            try
            {
                GetElement(ref pack); //field 1
                msh.company = GetElement(ref pack); //field 2
                msh.equipment = GetElement(ref pack); //field 3
                GetElement(ref pack); //field 4
                GetElement(ref pack); //field 5
                msh.systime = GetElement(ref pack); //field 6
                msh.mnchip_version_3 = GetElement(ref pack); //field 7
                msh.ORUR01 = GetElement(ref pack); //field 8
                GetElement(ref pack); //field 9
                msh.controlid = GetElement(ref pack); //field 10
                msh.versionid = GetElement(ref pack); //field 11
                msh.machineid = GetElement(ref pack); //filed 12
                GetElement(ref pack); //field 13
                GetElement(ref pack); //filed 14
                msh.resoulttype = GetElement(ref pack); //filed 15
                GetElement(ref pack); //field 16
                msh.charactor = GetElement(ref pack); //field 17
                GetElement(ref pack); //field 18
                GetElement(ref pack); //field 19
                IsCR(ref pack);
            }
            catch (Exception err)
            {
                LogHelper.Logger.WriteError("HL7msg.GetMSH() Exception：", err);
            }
            return msh;
        }

        /// <summary>
        /// Reads 10 fields, maps the sex code in field 10 to a label, then skips 22 more, so the
        /// segment is taken as 32 fields before its carriage return. Example: with m_Language 1,
        /// "F" gives "Female"; an unknown code such as "U" gives the male label in either language.
        /// </summary>
        public PIDInfo GetPID(ref byte[] pack)
        {
            PIDInfo hlpid = new PIDInfo();
            try
            {
                GetElement(ref pack); //field 1
                GetElement(ref pack); //field 2
                hlpid.id = GetElement(ref pack); //field 3
                GetElement(ref pack); //field 4
                hlpid.species = GetElement(ref pack); //field 5
                hlpid.petname = GetElement(ref pack); //field 6
                hlpid.mastername = GetElement(ref pack); //field 7
                GetElement(ref pack); //field 8
                hlpid.birthym = GetElement(ref pack); //field 9
                string strsex = GetElement(ref pack); //field 10
                if (m_Language == 1)
                {
                    if (strsex == "M")
                        hlpid.sex = "Male";
                    else if (strsex == "F")
                        hlpid.sex = "Female";
                    else if (strsex == "N")
                        hlpid.sex = "Neuter";
                    else
                        hlpid.sex = "Male";
                }
                else
                {
                    if (strsex == "M")
                        hlpid.sex = "雄性";
                    else if (strsex == "F")
                        hlpid.sex = "雌性";
                    else if (strsex == "N")
                        hlpid.sex = "中性";
                    else
                        hlpid.sex = "雄性";
                }

                for (int i = 0; i < 22; i++)
                {
                    GetElement(ref pack);
                }

                IsCR(ref pack);
            }
            catch (Exception err)
            {
                LogHelper.Logger.WriteError("HL7msg.GetPID() Exception：", err);
            }
            return hlpid;
        }

        /// <summary>
        /// Reformats a 14-character yyyyMMddHHmmss string as "yyyy-MM-dd HH:mm:ss"; an empty or
        /// null input uses the current time. Example: "12345678901234" gives "1234-56-78 90:12:34".
        /// Characters past the 14th are ignored; a shorter string makes Substring throw, and the
        /// empty string is returned.
        /// </summary>
        public string Setdatastring(string str)
        {
            try
            {
                if (string.IsNullOrEmpty(str))
                    str = DateTime.Now.ToString("yyyyMMddHHmmss");

                string s = str.Substring(0, 4) + "-" + str.Substring(4, 2) + "-" + str.Substring(6, 2) + " " + str.Substring(8, 2) + ":" + str.Substring(10, 2) + ":" + str.Substring(12, 2);
                return s;
            }
            catch (Exception err)
            {
                LogHelper.Logger.WriteError("HL7msg.Setdatastring() Exception：", err);
                return string.Empty;
            }

        }

        /// <summary>
        /// Reads 47 fields after the segment name. Field 7 is the check time that Unpack uses to
        /// find duplicates. When field 14 is empty, the specimen received time is the check time
        /// minus the delay setting in minutes, e.g. a check time ending 123000 with a delay of 15
        /// gives one ending 121500.
        /// </summary>
        public OBRInfo GetOBR(ref byte[] pack)
        {
            OBRInfo hlobr = new OBRInfo();
            try
            {
                GetElement(ref pack); //field 1
                hlobr.sampleBarcode = GetElement(ref pack);
                hlobr.id = GetElement(ref pack); //field 3
                hlobr.HL7_USI = GetElement(ref pack); //field 4
                GetElement(ref pack);//field 5                
                GetElement(ref pack);//field 6
                hlobr.chktime = GetElement(ref pack);//field 7

                // Skips fields 8 to 13.
                for (int i = 0; i < 6; i++)
                {
                    GetElement(ref pack);
                }
                // The database is queried for every OBR segment. An exception can come from a
                // non-integer delay setting or an unparseable check time. It skips all remaining
                // fields and the closing CR.
                DBAccess db = new DBAccess();
                int iLan = 0;
                // When the first value of this lookup is "英文", the delay setting is read with
                // language index 1; otherwise it is read with 0.
                if ("英文".Equals(db.GetSysInfo(11, 1, 0).FirstOrDefault()))
                {
                    iLan = 1;
                }
                else
                {
                    iLan = 0;
                }
                string strdelay = " ";

                strdelay = db.GetSysInfo(9, 0, iLan).FirstOrDefault();
                int delay = int.Parse(strdelay);
                // An empty check time becomes the current time in Setdatastring; an empty result
                // from Setdatastring makes DateTime.Parse throw.
                DateTime nowtime = DateTime.Parse(Setdatastring(hlobr.chktime));
                TimeSpan ts = TimeSpan.FromMinutes(delay);
                DateTime presample = nowtime.Subtract(ts);

                //接受到数据因为没有收集时间，所以先用当前结果时间减去延迟时间计算后赋值收集时间
                hlobr.SpecimenReceivedTime = GetElement(ref pack);
                // The computed time is only used when the device left field 14 empty.
                if (hlobr.SpecimenReceivedTime == "")
                {
                    hlobr.SpecimenReceivedTime = presample.ToString("yyyyMMddHHmmss");
                }

                hlobr.swatchtype = GetElement(ref pack);
                GetElement(ref pack);
                hlobr.PanelErrcode = GetElement(ref pack);
                GetElement(ref pack);

                // Skips fields 19 to 44; the panel fields follow as 45 to 47.
                for (int i = 0; i < 26; i++)
                {
                    GetElement(ref pack);
                }
                hlobr.PanelID = GetElement(ref pack);
                hlobr.PanelLot = GetElement(ref pack);
                hlobr.PanelIndex = GetElement(ref pack);
                IsCR(ref pack);
            }
            catch (Exception err)
            {
                LogHelper.Logger.WriteError("HL7msg.GetOBR() Exception：", err);
            }
            return hlobr;
        }

        /// <summary>
        /// Reads the 19 fields after the segment name: name, result, unit and limits come from
        /// fields 4 to 8, 13 and 14, and 18 and 19; the rest are skipped.
        /// </summary>
        public OBXInfo GetOBX(ref byte[] pack)
        {
            OBXInfo hlobx = new OBXInfo();
            try
            {
                GetElement(ref pack); //field 1
                GetElement(ref pack); //field2
                GetElement(ref pack); //field3
                hlobx.tname = GetElement(ref pack); //field4
                hlobx.result = GetElement(ref pack); //field5
                hlobx.unit = GetElement(ref pack); //field6
                hlobx.srllimit = GetElement(ref pack); //field7

                hlobx.tresult = GetElement(ref pack); //field8
                GetElement(ref pack);
                GetElement(ref pack);
                GetElement(ref pack);
                GetElement(ref pack);
                hlobx.tresultVal = GetElement(ref pack); //field 13
                hlobx.datetime = GetElement(ref pack); //field 14
                GetElement(ref pack);
                GetElement(ref pack);
                GetElement(ref pack);
                hlobx.llimit = GetElement(ref pack); //field 18
                hlobx.ulimit = GetElement(ref pack); //field 19
                IsCR(ref pack);
            }
            catch (Exception err)
            {
                LogHelper.Logger.WriteError("HL7msg.GetOBX() Exception：", err);
            }
            return hlobx;
        }
        #endregion
        #region 公共方法

        /// <summary>
        /// Removes the first field and its '|' from the front of data and returns the field as text
        /// decoded with the system default code page. Because Array.Resize assigns a new array
        /// through ref, the caller's variable sees the shorter array. Example: "AB|C" returns "AB"
        /// and leaves "C"; "|C" returns empty and leaves "C"; "C" has no separator, returns empty
        /// and leaves data unchanged.
        /// </summary>
        public string GetElement(ref byte[] data)
        {
            try
            {
                int index = Array.FindIndex(data, (c) => { return c == HL7_SEPERATOR; });
                if (index > 0)
                {
                    byte[] element = new byte[index];
                    Array.Copy(data, element, index);
                    Array.Copy(data, index + 1, data, 0, data.Length - index - 1);
                    Array.Resize<byte>(ref data, data.Length - index - 1);
                    return Encoding.Default.GetString(element);
                }
                else if (index == 0)
                {
                    Array.Copy(data, 1, data, 0, data.Length - 1);
                    Array.Resize<byte>(ref data, data.Length - 1);
                }
                return string.Empty;
            }
            catch (Exception err)
            {
                LogHelper.Logger.WriteError("HL7msg.GetElement() Exception：", err);
                return string.Empty;
            }
        }

        /// <summary>
        /// Drops one leading carriage return and reports whether it was there. An empty array makes
        /// data[0] throw; that is logged and false is returned.
        /// </summary>
        public bool IsCR(ref byte[] data)
        {
            try
            {
                if (data[0] == 0x0D)
                {
                    Array.Copy(data, 1, data, 0, data.Length - 1);
                    Array.Resize<byte>(ref data, data.Length - 1);
                    return true;
                }
                return false;
            }
            catch (Exception err)
            {
                LogHelper.Logger.WriteError("HL7msg.IsCR() Exception：", err);
                return false;
            }
        }
        #endregion
    }
}
