/*
 * Runs the analyzer-management main window: it reads records through DBAccess, turns them into
 * CaseInfo rows with localized fields and OBXShow result rows with ranges, arrows and chart
 * positions, and lets the user edit, print, back up and synchronize them. Results arrive either
 * over a serial port (UseDevId "Line"), where Com feeds hl7 and hl7 raises events, or from two
 * MQTT brokers whose callbacks push messages onto one queue drained by a single worker thread. The
 * serial events, the worker and the sync thread all end in ShowLogPage, which marshals onto the UI
 * thread. The Language property and m_AgeUnit are shared state read by almost every formatting
 * step. Init must run before rows are shown, because it reloads the name maps that GetCaseInfoObxs
 * reads.
 */
using LogHelper;
using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using MediInfoSysUI.Controls;
using MediInfoSysDal;
using RalviVex;
using MediInfoSysModels;
using AppUpdateUnity;
using MqttLib;
using System.Collections.Generic;
using CompressHelper;
using System.Data;
using System.Text;
using System.Threading;
using System.Linq;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Windows.Documents;
using System.Windows.Xps;
using System.Windows.Xps.Serialization;
using System.Collections.Concurrent;
using System.Dynamic;
using System.Collections;
using System.IO;
using System.Windows.Controls.Primitives;
using System.Timers;


namespace VAnalysisMangement
{
  public partial class WinMain : MetroWindow
  {
    /// <summary>
    /// Static reference to the running window, assigned first thing in the constructor.
    /// </summary>
    public static WinMain MainForm = null;
    /// <summary>
    /// Base folder for CMD_TMPDATA_FILES payloads; each file goes into a per-device subfolder with
    /// a timestamp prefix, and IsUnderFolder rejects any target that resolves outside this folder.
    /// </summary>
    private static readonly string TempDataPath = @"D:\PetDev";
    /// <summary>
    /// Base folder for CMD_FILE_UPLOAD_TO_SERVER payloads; files go into a per-device subfolder
    /// under the name that was sent, and FileMode.Create overwrites any earlier file of that name.
    /// </summary>
    private static readonly string DeviceDataPath = @"D:\PetDev_Update";

    #region private variable
    /// <summary>
    /// Serial port wrapper used only in "Line" mode; ConnectM probes its ports, and its
    /// DataReceived event feeds hl7.
    /// </summary>
    private SerialClass Com = new SerialClass();
    /// <summary>
    /// Receives serial data. Its PassDataBetweenForm, ConnectDeviceSuccess and RecvNewRcord events
    /// are wired in the constructor, and the Language setter keeps its language in step.
    /// </summary>
    private HL7msg hl7 = new HL7msg();
    /// <summary>
    /// Database access shared by the UI thread, the MQTT worker and the sync thread alike.
    /// </summary>
    private DBAccess m_db = new DBAccess();
    private _7zSimplifier _7zzip = new _7zSimplifier();
    public ComboBox[] name;
    public List<List<string>> nItem { get; set; } = new List<List<string>>();
    public List<string> lItem { get; set; } = new List<string>();
    /// <summary>
    /// Static lock taken by client_PublishArrived, so callbacks from both MQTT clients enqueue one
    /// at a time; the queue itself is guarded separately by _locker.
    /// </summary>
    public static readonly object Lock = new object();
    private PanelChkResultDal _panelChkResultDal = new PanelChkResultDal();
    /// <summary>
    /// Bound as ProgressBar1's DataContext; ThreadMethod moves ProgressValue from 0 to 100 during a
    /// sync.
    /// </summary>
    public ProgressShow Progress1 = new ProgressShow();
    /// <summary>
    /// One-shot timer created for each case that is printed directly; its callback disposes it and
    /// re-enables btnPrintDirect after three seconds.
    /// </summary>
    private System.Threading.Timer m_timerToEnableButton;
    /// <summary>
    /// FIFO of incoming MQTT messages. A null entry is the stop signal that makes Work return.
    /// </summary>
    private Queue<PublishArrivedArgs> _tasks = new Queue<PublishArrivedArgs>();
    /// <summary>
    /// Guards every access to _tasks, which is shared between the MQTT callback threads and the
    /// worker.
    /// </summary>
    private readonly object _locker = new object();
    /// <summary>
    /// The single consumer thread running Work. Because there is only one, messages are handled
    /// strictly in arrival order.
    /// </summary>
    private System.Threading.Thread _worker;
    /// <summary>
    /// Auto-reset event that wakes the worker when EnqueueTask adds an item; each Set releases one
    /// WaitOne and then resets itself.
    /// </summary>
    private EventWaitHandle _wh = new AutoResetEvent(false);
    /// <summary>
    /// Serves both as the probe sent to each serial port and as the prefix expected at the start of
    /// the device's reply.
    /// </summary>
    private const string MSG_CONNECT = "MSG_CONNECT";

    /// <summary>
    /// True while ThreadMethod is copying records. Buttons that touch the database check it and
    /// show the DicSyncDataIng message instead of acting.
    /// </summary>
    public bool SyncDataIng = false;
    /// <summary>
    /// Client for the broker on port 1883. Every Net_ConnectM call creates a new one, including the
    /// calls from the 10-second reconnect timer.
    /// </summary>
    public IMqtt _client = null;
    /// <summary>
    /// Client for the broker on port 9884. Net_ConnectNewMQBroker creates a new one each time, and
    /// it delivers into the same client_PublishArrived handler as _client.
    /// </summary>
    public IMqtt NewMQClient = null;
    /// <summary>
    /// Both connect methods reset these to AtMostOnce; qos_local_s is the level passed to every
    /// Subscribe call.
    /// </summary>
    public MqttLib.QoS qos_local_p = QoS.AtMostOnce;
    public MqttLib.QoS qos_local_s = QoS.AtMostOnce;

    /// <summary>
    /// Loaded from the database in the constructor; GetCaseInfos copies its hospital name, address
    /// and telephone into every CaseInfo.
    /// </summary>
    public HospitalSetting SysHospitalSetting = new HospitalSetting();
    private int language;//0  代表是中文，1  代表是英文
    /// <summary>
    /// 界面语言，同时设给存储性别与错误码文字的 DBAccess 和解析 HL7 的 hl7
    /// </summary>
    private int Language
    {
      get { return language; }
      set
      {
        language = value;
        DBAccess.Lang = value;
        hl7.m_Language = value;
      }
    }
    private const string CUSTOMER_CODE = "CP";//固定代码
    /// <summary>
    /// 两个 MQTT 服务器的地址，环境变量 VANALYSIS_MQTT_HOST 可指向本机
    /// </summary>
    private static readonly string MqttHostName = Environment.GetEnvironmentVariable("VANALYSIS_MQTT_HOST") ?? "203.0.113.10";
    /// <summary>
    /// 0 means years, 1 months and 2 days, as read by GetCaseInfos, Init and InitEditInfo. It is
    /// loaded from system setting 14 at startup and changed through AgeTypeChanged.
    /// </summary>
    private int m_AgeUnit = 0;//年龄单位
    /// <summary>
    /// Carries the chosen date range and the current UseDevId into ThreadMethod. It travels as the
    /// single object argument of Thread.Start and is unboxed there.
    /// </summary>
    public struct StartEndDateTime
    {
      public System.DateTime StartDateTime;
      public System.DateTime EndDateTime;
      public string DeviceID;
    };

    /// <summary>
    /// 清除参考值表中保存的结果及病例信息，以免在换种属时错误
    /// </summary>
    public void ClearDataShow()
    {
      // Unbinding both grids first leaves no row built under the old settings on screen; Init then
      // reloads the maps and clears the edit fields.
      dataResult.ItemsSource = null;
      dataRecords.ItemsSource = null;
      this.Init(Language);
    }

    /// <summary>
    /// 年龄单位发生改变
    /// </summary>
    /// <param name="nAgeType"></param>
    public void AgeTypeChanged(int nAgeType)
    {
      // The new unit applies only to rows built after this, because GetCaseInfos reads m_AgeUnit
      // when it computes Age and AgeUnit.
      m_AgeUnit = nAgeType;
      ClearDataShow();
    }

    

    public class SpeciesMode
    {
      public string Speices { get; set; }    // 物种
      public List<ReferenceLevel1> level1;
    }
    public class ReferenceLevel1
    {
      public string mNum { get; set; }       // 项目编号
      public string mName { get; set; }      // 项目简称
      public string mChineseName { get; set; }// 项目中文命名
      public string mLower { get; set; }     // 下限值
      public string mUpper { get; set; }     // 上限值
      public string mUint { get; set; }      // 单位
      public string Gunit;
      public string Enunit;
      public string G2En;
      public List<ReferenceLevel2> Level2;
    }
    public class ReferenceLevel2
    {
      public string mSex { get; set; }       // 种属
      public string mAgeLower { get; set; }  // 年龄下限值
      public string mAgeCap { get; set; }    // 年龄结界. 前大猫老鼠, 后成年小狗猴猪
      public string mLower { get; set; }     // 下限值
      public string mUpper { get; set; }     // 上限值
    }
    #endregion

    #region Constructor

    /// <summary>
    /// 定时重连MQTT服务器
    /// </summary>
    /// <param name="source"></param>
    /// <param name="e"></param>
    private void MqttReconnect(object source, ElapsedEventArgs e)
    {
      try
      {
        // Runs on a timer thread every 10 seconds. A connected client is left alone, and any
        // failure, including one while reconnecting, is only logged, so the timer keeps firing.
        if(_client.IsConnected==false)
        {
          Net_ConnectM();
        }
      }
      catch(Exception exp)
      {
        Logger.WriteError("WinMain.MqttReconnect() Exception：", exp);
      }
    }

    /// <summary>
    /// 定时重连新版MQTT服务器
    /// </summary>
    /// <param name="source"></param>
    /// <param name="e"></param>
    private void NewMqttReconnect(object source, ElapsedEventArgs e)
    {
      try
      {
        // Same check as MqttReconnect, applied to the second broker's client.
        if (NewMQClient.IsConnected == false)
        {
          Net_ConnectNewMQBroker();
        }
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.NewMqttReconnect() Exception：", exp);
      }
    }

    /// <summary>
    /// 获取当前应用程序的版本
    /// </summary>
    public void GetAPPVersion()
    {
      try
      {
        OnlineUpdateAppHelper task = new OnlineUpdateAppHelper();
        //调用获取当前软件版本的方法GetCurrentVersion()
        string curversion = task.GetCurrentVersion();
        string strComparName = (string)this.FindResource("CompareName");
        // The title becomes the CompareName text, a run of spaces, "R_CP_V" and the current
        // version. FindResource above throws if the key is missing, and the catch then leaves the
        // title unchanged.
        this.Title = strComparName + "       R_CP_V" + curversion;
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.GetAPPVersion() Exception：", exp);
      }
    }

    /// <summary>
    /// 检查新版本号
    /// </summary>
    private void CheckNewVersion()
    {
      try
      {
        int nRet;
        OnlineUpdateAppHelper task = new OnlineUpdateAppHelper();
        nRet = task.CheckAPPNewVersion();
        // Runs on the background thread started in the constructor. Only a return value of 3 from
        // CheckAPPNewVersion opens the dialog; every other value is ignored.
        if (nRet == 3)
        {
          // The dialog is a window, so it has to be created on the UI thread; BeginInvoke queues
          // it there without blocking this background thread.
          this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)(() =>
          {
            Version NewVersion = new Version(Language);
            NewVersion.ShowDialog();
          }));
        }
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.CheckNewVersion() Exception：", exp);
      }
    }

    /// <summary>
    /// 拷贝030需要显示的院方Logo文件到相应目录下面
    /// </summary>
    private void Copy030LogoFile()
    {
      try
      {
        string logFilePath_030 = System.Environment.CurrentDirectory + @"\LogoBelowReport\ownerlogo.png";
        string databaseTargetDic = @"C:\ProgramData\Animal_CDMS\Logo";
        string logFileTarget_030 = @"C:\ProgramData\Animal_CDMS\Logo\ownerlogo.png";

        // Creating the folder first lets File.Copy succeed on a machine where the folder has never
        // existed.
        if (!Directory.Exists(databaseTargetDic))
        {
          Directory.CreateDirectory(databaseTargetDic);
        }

        if (File.Exists(logFilePath_030))
        {
          // File.Copy without an overwrite flag throws when the target exists, so the old logo is
          // deleted first. When the source logo is missing, nothing is touched.
          if (File.Exists(logFileTarget_030))
          {
            File.Delete(logFileTarget_030);
          }
          // 复制
          File.Copy(logFilePath_030, logFileTarget_030);
        }
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.Copy030LogoFile() Exception：", exp);
      }
    }

    /// <summary>
    /// 构造方法
    /// </summary>
    public WinMain()
    {
      try
      {
        // Assigned before anything else, so MainForm is set even if a later step throws into the
        // catch below.
        MainForm = this;
        InitializeComponent();
        //只显示按钮.串口连接用设置串口.
        if (RalviVex.SysStaticObject.UseDevId == "Line")
        {
          BtnConnect.Visibility = Visibility.Visible;
        }
        else
        {
          BtnConnect.Visibility = Visibility.Collapsed;
        }

        //系统启动后拷贝030需要显示的院方Logo文件到相应目录下面
        Copy030LogoFile();

        //获取当前语言值
        string SysVal1 = m_db.GetSysInfo(11, 1, 0).FirstOrDefault();
        // Setting 11 holds the interface language. Only the exact value "英文" selects English;
        // anything else, including null from an empty result, selects Chinese.
        if ("英文".Equals(SysVal1))
        {
          Language = 1;
        }
        else
        {
          Language = 0;
        }

        // Any other UseDevId is a device account. Its display drops the first character, so "D123"
        // shows the DicDeviceID text followed by "123".
        if (RalviVex.SysStaticObject.UseDevId != "admin" && RalviVex.SysStaticObject.UseDevId != "Line")
        {
          string strDicDeviceID = (string)this.TryFindResource("DicDeviceID");
          ShowMachineID(null, strDicDeviceID + RalviVex.SysStaticObject.UseDevId.Substring(1));
          if ("英文".Equals(SysVal1))
          {
            MainChinese.Visibility = Visibility.Hidden;
            Language = 1;
          }
          else
          {
            MainChinese.Visibility = Visibility.Visible;
            Language = 0;
          }
        }
        SysHospitalSetting = m_db.GetHospitalSetting();
        // Setting 14 is the age unit; when it is missing or not a number, TryParse sets m_AgeUnit
        // to 0, which means years.
        string SysVal2 = m_db.GetSysInfo(14, 0, Language).FirstOrDefault();
        int.TryParse(SysVal2, out m_AgeUnit);

        // ShowLogPage and ShowMachineID each use Dispatcher.Invoke, so hl7 can raise these events
        // from any thread.
        hl7.PassDataBetweenForm += ShowLogPage;
        hl7.ConnectDeviceSuccess += ShowMachineID;
        // In serial mode incoming data flows from Com to hl7 to m_db.NewRecord, and ConnectM
        // immediately probes the ports for a device.
        if (RalviVex.SysStaticObject.UseDevId == "Line")
        {
          Com.DataReceived += hl7.Sc_DataReceived;
          hl7.RecvNewRcord += m_db.NewRecord;
          ConnectM();
        }
        else
        {
          // Network mode connects to both brokers now, then relies on the two timers below to
          // retry every 10 seconds whenever either client is not connected.
          Net_ConnectM();
          Net_ConnectNewMQBroker();

          //每10秒钟看看MQTT服务器是否断开,如果断开则重连
          System.Timers.Timer MqttCheckConnectTimer = new System.Timers.Timer(10000);
          // With AutoReset true, Elapsed fires every 10,000 ms instead of once.
          MqttCheckConnectTimer.Elapsed += new ElapsedEventHandler(this.MqttReconnect);
          MqttCheckConnectTimer.AutoReset = true;
          MqttCheckConnectTimer.Enabled = true;

          //每10秒钟看看新版MQTT服务器是否断开,如果断开则重连
          System.Timers.Timer NewMqttCheckConnectTimer = new System.Timers.Timer(10000);
          NewMqttCheckConnectTimer.Elapsed += new ElapsedEventHandler(this.NewMqttReconnect);
          NewMqttCheckConnectTimer.AutoReset = true;
          NewMqttCheckConnectTimer.Enabled = true;

        }
        WindowState = System.Windows.WindowState.Maximized;//窗口最大化
        Logger.WriteInfo("The system initialization starts.");
        // Init fills the combo boxes and name maps before any record is shown. The worker thread
        // starts only after this, so messages queued during the broker connections above are
        // handled with the maps loaded.
        this.Init(Language);
        ProgressBar1.DataContext = Progress1;
        // Work loops until it dequeues a null task, which DisposeWorker enqueues when the window
        // closes.
        _worker = new System.Threading.Thread(this.Work);
        _worker.Start();
 
        GetAPPVersion();
        // The version check runs on its own thread so a slow check does not delay the window;
        // CheckNewVersion marshals its dialog back to the UI thread.
        Thread CheckVersionthread = new Thread(CheckNewVersion);
        CheckVersionthread.Start();
        // Loads today's records at once: in serial mode by asking the device to resend them,
        // otherwise by starting the database sync thread.
        Synchronism_Today();
        Logger.WriteInfo("System starts operation.");

      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.WinMain() Exception：", exp);
      }
    }
    #endregion

    /// <summary>
    /// 把字符串转为Date格式
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public System.DateTime StringToDateTime(string str)
    {
      try
      {
        // Input is expected as yyyyMMddHHmmss, possibly with '-', ' ' or ':' separators, which
        // Replacestring removes.
        str = Replacestring(str);
        // A 12-digit value without seconds gets "00" appended, so "yyyyMMddHHmm" parses with
        // second 0. A value shorter than 12 digits makes a Substring throw, and the catch returns
        // default(DateTime).
        if (str.Length < 14)
        {
          str += "00";
        }
        int year, month, day, hour, min, sec;
        int.TryParse(str.Substring(0, 4), out year);
        int.TryParse(str.Substring(4, 2), out month);
        int.TryParse(str.Substring(6, 2), out day);
        int.TryParse(str.Substring(8, 2), out hour);
        int.TryParse(str.Substring(10, 2), out min);
        int.TryParse(str.Substring(12, 2), out sec);
        // An out-of-range month or day becomes 1, so month 13 becomes January and day 0 becomes 1.
        // An impossible combination such as day 31 in a 30-day month, or an hour above 23, still
        // throws and yields default(DateTime).
        if (month <= 0 || month > 12) month = 1;
        if (day <= 0 || day > 31) day = 1;
        return new System.DateTime(year, month, day, hour, min, sec);
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.StringToDateTime() Exception：", exp);
        return new System.DateTime();
      }
    }
    /// <summary>
    /// 去掉相应格式化后的字符串中的标点符号等
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public string Replacestring(string str)
    {
      try
      {
        // The inverse of Setdatastring: "yyyy-MM-dd HH:mm:ss" becomes the 14-digit form kept in
        // the database. A null input throws, and the catch returns an empty string.
        str = str.Replace("-", "");
        str = str.Replace(" ", "");
        str = str.Replace(":", "");
        return str;
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.Replacestring() Exception：", exp);
        return string.Empty;
      }
    }
    /// <summary>
    /// 数据库时间格式化为年月日时间 String类型
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public string Setdatastring(string str)
    {
      try
      {
        // A null or empty value is replaced by the current time, so a record without a check time
        // is displayed as "now".
        if (string.IsNullOrEmpty(str))
        {
          str = System.DateTime.Now.ToString("yyyyMMddHHmmss");
        }
        // Inserts separators into the 14-digit form to produce "yyyy-MM-dd HH:mm:ss". A shorter
        // string throws in Substring, and the method returns an empty string.
        return str.Substring(0, 4) + "-" + str.Substring(4, 2) + "-" + str.Substring(6, 2) + " " + str.Substring(8, 2) + ":" + str.Substring(10, 2) + ":" + str.Substring(12, 2);
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.Setdatastring() Exception：", exp);
        return string.Empty;
      }
    }
    /// <summary>
    /// 为datagrid主要信息过滤，不需要的信息不会获取
    /// </summary>
    /// <param name="Rec"></param>
    /// <returns></returns>
    private List<CaseInfo> GetCaseInfos(List<RecordAllInfo> Rec)
    {
      List<CaseInfo> CaseInfos = new List<CaseInfo>();
      try
      {
        // Builds one display row per record, in input order. Ordernum is the 1-based position, so
        // the first record shows "1".
        for (int i = 0; i < Rec.Count; i++)
        {
          RecordAllInfo r = Rec[i];
          CaseInfo CaseInfo = new CaseInfo();
          CaseInfo.Ordernum = (i + 1).ToString();
          CaseInfo.hospitalname = SysHospitalSetting.HospitalName;
          CaseInfo.hospitaladdress = SysHospitalSetting.HospitalAddress;
          CaseInfo.hospitaltelephone = SysHospitalSetting.HospitalTelephone;
          CaseInfo.species = r.pid.species;
          CaseInfo.petname = r.pid.petname.Trim();
          CaseInfo.mastername = r.pid.mastername.Trim();
          CaseInfo.CaseNum = r.pid.id;
          CaseInfo.chktime = Setdatastring(r.obr.chktime);
          //此处是正常工作时间需要转换的值
          String devSetDiff = m_db.GetSysInfo(9, 0, Language).FirstOrDefault();
          // The check time is parsed back from its formatted text. SpecimenReceivedTime is this
          // time minus the number of minutes held in system setting 9.
          DateTime WorkTime = DateTime.Parse(Setdatastring(r.obr.chktime));
          // Example: a check time of 10:30:00 with setting 9 equal to "15" gives 10:15:00. A
          // setting that is not an integer makes int.Parse throw, and the catch ends the loop,
          // returning only the rows built so far.
          TimeSpan ts = TimeSpan.FromMinutes(int.Parse(devSetDiff));
          DateTime CollectionTime = WorkTime.Subtract(ts);
          CaseInfo.SpecimenReceivedTime = Setdatastring(CollectionTime.ToString("yyyyMMddHHmmss"));
          CaseInfo.machineid = r.msh.machineid;
          CaseInfo.sex = r.pid.sex;
          // English mode sets sex to Male or Female, and any other value becomes Neuter. Species
          // names in Chinese or lower-case English become capitalised English, and an unlisted
          // species keeps its original text.
          if (Language == 1)
          {
            if (CaseInfo.sex.Equals("雄性") || CaseInfo.sex.ToLower().Equals("male"))
            {
              CaseInfo.sex = "Male";
            }
            else if(CaseInfo.sex.Equals("雌性") || CaseInfo.sex.ToLower().Equals("female"))
            {
              CaseInfo.sex = "Female";
            }
            else
            {
              CaseInfo.sex = "Neuter";
            }
            if (CaseInfo.species.Equals("狗") || CaseInfo.species.Equals("dog"))
            {
              CaseInfo.species = "Dog";
            }
            else if (CaseInfo.species.Equals("猫") || CaseInfo.species.Equals("cat"))
            {
              CaseInfo.species = "Cat";
            }
            else if (CaseInfo.species.Equals("兔子") || CaseInfo.species.Equals("rabbit"))
            {
              CaseInfo.species = "Rabbit";
            }
            else if (CaseInfo.species.Equals("老鼠") || CaseInfo.species.Equals("mouse"))
            {
              CaseInfo.species = "Mouse";
            }
            else if (CaseInfo.species.Equals("猴子") || CaseInfo.species.Equals("monkey"))
            {
              CaseInfo.species = "Monkey";
            }
            else if (CaseInfo.species.Equals("牛") || CaseInfo.species.Equals("ox"))
            {
              CaseInfo.species = "Ox";
            }
            else if (CaseInfo.species.Equals("绵羊") || CaseInfo.species.Equals("sheep"))
            {
              CaseInfo.species = "Sheep";
            }
            else if (CaseInfo.species.Equals("山羊") || CaseInfo.species.Equals("goat"))
            {
              CaseInfo.species = "Goat";
            }
            else if (CaseInfo.species.Equals("奶牛") || CaseInfo.species.Equals("cow"))
            {
              CaseInfo.species = "Cow";
            }
            else if (CaseInfo.species.Equals("马") || CaseInfo.species.Equals("horse"))
            {
              CaseInfo.species = "Horse";
            }
            else if (CaseInfo.species.Equals("猪") || CaseInfo.species.Equals("pig"))
            {
              CaseInfo.species = "Pig";
            }
            else if (CaseInfo.species.Equals("大象") || CaseInfo.species.Equals("elephant"))
            {
              CaseInfo.species = "Elephant";
            }
            else if (CaseInfo.species.Equals("骆驼") || CaseInfo.species.Equals("camel"))
            {
              CaseInfo.species = "Camel";
            }
            else if (CaseInfo.species.Equals("爱琴鸟") || CaseInfo.species.Equals("lovebird"))
            {
              CaseInfo.species = "Lovebird";
            }
            else if (CaseInfo.species.Equals("松鼠") || CaseInfo.species.Equals("squirrel"))
            {
              CaseInfo.species = "Squirrel";
            }
            else if (CaseInfo.species.Equals("短吻鳄") || CaseInfo.species.Equals("alligator"))
            {
              CaseInfo.species = "Alligator";
            }
            else if (CaseInfo.species.Equals("雪貂") || CaseInfo.species.Equals("ferret"))
            {
              CaseInfo.species = "Ferret";
            }
            else if (CaseInfo.species.Equals("老鹰") || CaseInfo.species.Equals("falcon"))
            {
              CaseInfo.species = "Falcon";
            }
          }
          else
          {
            // The Chinese branch mirrors the English one: either spelling of male or female maps
            // to the Chinese term, all other values become 中性, and the known English species names
            // map to their Chinese names.
            if (CaseInfo.sex.Equals("雄性") || CaseInfo.sex.ToLower().Equals("male"))
            {
              CaseInfo.sex = "雄性";
            }
            else if (CaseInfo.sex.Equals("雌性") || CaseInfo.sex.ToLower().Equals("female"))
            {
              CaseInfo.sex = "雌性";
            }
            else
            {
              CaseInfo.sex = "中性";
            }
            if (CaseInfo.species.Equals("Dog") || CaseInfo.species.Equals("dog"))
            {
              CaseInfo.species = "狗";
            }
            else if (CaseInfo.species.Equals("Cat") || CaseInfo.species.Equals("cat"))
            {
              CaseInfo.species = "猫";
            }
            else if (CaseInfo.species.Equals("Rabbit") || CaseInfo.species.Equals("rabbit"))
            {
              CaseInfo.species = "兔子";
            }
            else if (CaseInfo.species.Equals("Mouse") || CaseInfo.species.Equals("mouse"))
            {
              CaseInfo.species = "老鼠";
            }
            else if (CaseInfo.species.Equals("Monkey") || CaseInfo.species.Equals("monkey"))
            {
              CaseInfo.species = "猴子";
            }
            else if (CaseInfo.species.Equals("Ox") || CaseInfo.species.Equals("ox"))
            {
              CaseInfo.species = "牛";
            }
            else if (CaseInfo.species.Equals("Sheep") || CaseInfo.species.Equals("sheep"))
            {
              CaseInfo.species = "绵羊";
            }
            else if (CaseInfo.species.Equals("Goat") || CaseInfo.species.Equals("goat"))
            {
              CaseInfo.species = "山羊";
            }
            else if (CaseInfo.species.Equals("Cow") || CaseInfo.species.Equals("cow"))
            {
              CaseInfo.species = "奶牛";
            }
            else if (CaseInfo.species.Equals("Horse") || CaseInfo.species.Equals("horse"))
            {
              CaseInfo.species = "马";
            }
            else if (CaseInfo.species.Equals("Pig") || CaseInfo.species.Equals("pig"))
            {
              CaseInfo.species = "猪";
            }
            else if (CaseInfo.species.Equals("Elephant") || CaseInfo.species.Equals("elephant"))
            {
              CaseInfo.species = "大象";
            }
            else if (CaseInfo.species.Equals("Camel") || CaseInfo.species.Equals("camel"))
            {
              CaseInfo.species = "骆驼";
            }
            else if (CaseInfo.species.Equals("Lovebird") || CaseInfo.species.Equals("lovebird"))
            {
              CaseInfo.species = "爱琴鸟";
            }
            else if (CaseInfo.species.Equals("Squirrel") || CaseInfo.species.Equals("squirrel"))
            {
              CaseInfo.species = "松鼠";
            }
            else if (CaseInfo.species.Equals("Alligator") || CaseInfo.species.Equals("alligator"))
            {
              CaseInfo.species = "短吻鳄";
            }
            else if (CaseInfo.species.Equals("Ferret") || CaseInfo.species.Equals("ferret"))
            {
              CaseInfo.species = "雪貂";
            }
            else if (CaseInfo.species.Equals("Falcon") || CaseInfo.species.Equals("falcon"))
            {
              CaseInfo.species = "老鹰";
            }
          }
          
          CaseInfo.Birthday = r.pid.birthym;
          // Age is the whole-day difference between check time and birth date. A date that fails
          // to parse becomes default(DateTime), so the day count can then be very large or
          // negative.
          DateTime ChktimeDate = StringToDateTime(r.obr.chktime);
          DateTime BirthdayDate = StringToDateTime(r.pid.birthym);
          TimeSpan ts1 = new TimeSpan(ChktimeDate.Ticks);
          TimeSpan ts2 = new TimeSpan(BirthdayDate.Ticks);
         

          // AgeDays keeps the raw day count; InitEditInfo and AgeUint_SelectionChanged later
          // convert it to the chosen unit.
          TimeSpan ts3 = ts1.Subtract(ts2);

          //将天数传递给后台传递到30处理
          CaseInfo.AgeDays = ts3.Days;

          //年 above 360days,month below 30days.day =  1day
          //系统设置中默认值是年  年 month  日
          if (m_AgeUnit == 0)
          {
            // A year counts as 360 days and a month as 30, with integer division. So 800 days
            // gives 2 years, 26 months or 800 days depending on m_AgeUnit. A birth date after the
            // check date gives a negative count, which is shown as 0.
            CaseInfo.AgeUnit = (string)this.TryFindResource("DicYear");
            string ageStr = (ts3.Days / 360).ToString("f0");
            if (Convert.ToInt32(ageStr) < 0)
            {
              ageStr = "0";
            }
            CaseInfo.Age = ageStr;
          }
          else if (m_AgeUnit == 1)
          {
            CaseInfo.AgeUnit = (string)this.TryFindResource("DicMonth");
            string ageStr = (ts3.Days / 30).ToString("f0");
            if (Convert.ToInt32(ageStr) < 0)
            {
              ageStr = "0";
            }
            CaseInfo.Age = ageStr;
          }
          else if (m_AgeUnit == 2)
          {
            CaseInfo.AgeUnit = (string)this.TryFindResource("DicDay");
            string ageStr = ts3.Days.ToString("f0");
            if (Convert.ToInt32(ageStr) < 0)
            {
              ageStr = "0";
            }
            CaseInfo.Age = ageStr;
          }

          string strOUT = string.Empty;
          // AgeReport combines years and months once the age exceeds 12 whole months. For example,
          // 800 days gives 800/360 = 2 years and (800 − 720)/30 = 2 months, shown as 2 DicYear 2
          // DicMonth. 300 days gives months only: 10 DicMonth.
          if ((ts3.Days / 30) > 12)
          {
            int calyears = ts3.Days / 360;
            int calmonths = (ts3.Days - calyears * 30 * 12) / 30;
            if (calmonths == 0)
            {
              strOUT = calyears + (string)this.TryFindResource("DicYear");
            }
            else
            {
              strOUT = calyears + (string)this.TryFindResource("DicYear") + calmonths + (string)this.TryFindResource("DicMonth");
            }
          }
          else
          {
            strOUT = (ts3.Days / 30) + (string)this.TryFindResource("DicMonth");
          }
          CaseInfo.AgeReport = strOUT;
          // The sample type is translated in place on the source record, so r.obr.swatchtype
          // changes as well as the row. Values other than the three listed pass through unchanged.
          if (Language == 1)
          {
            if (r.obr.swatchtype.Equals("全血") || r.obr.swatchtype.Equals("Whole Blood"))
            {
              r.obr.swatchtype = "Whole Blood";
            }
            else if (r.obr.swatchtype.Equals("血浆") || r.obr.swatchtype.Equals("Plasma"))
            {
              r.obr.swatchtype = "Plasma";
            }
            else if (r.obr.swatchtype.Equals("血清") || r.obr.swatchtype.Equals("Serum"))
            {
              r.obr.swatchtype = "Serum";
            }
          }
          else
          {
            if (r.obr.swatchtype.Equals("全血") || r.obr.swatchtype.Equals("Whole Blood"))
            {
              r.obr.swatchtype = "全血";
            }
            else if (r.obr.swatchtype.Equals("血浆") || r.obr.swatchtype.Equals("Plasma"))
            {
              r.obr.swatchtype = "血浆";
            }
            else if (r.obr.swatchtype.Equals("血清") || r.obr.swatchtype.Equals("Serum"))
            {
              r.obr.swatchtype = "血清";
            }
          }
          CaseInfo.swatchtype = r.obr.swatchtype;
          CaseInfo.OrderingProvider = r.obr.OrderingProvider;
          CaseInfo.Tester = r.obr.Tester;
          CaseInfo.Checker = r.obr.Checker;
          CaseInfo.Diagnosis = r.obr.Diagnosis;
          CaseInfo.Remark = r.obr.Remark;
          CaseInfo.chkSelect = false;
          // PanelErrcode is stored as SampleTraits; InitEditInfo later decodes it as a bit mask.
          CaseInfo.SampleTraits = r.obr.PanelErrcode;
          // Results are sorted by orderid, so the result grid and the printout list items in panel
          // order. The same list object is shared by the record and the row.
          r.obxs = r.obxs.OrderBy(a => a.orderid).ToList();
          CaseInfo.obxsinfo = r.obxs;
          CaseInfos.Add(CaseInfo);
        }
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.GetCaseInfos() Exception：", exp);
      }
      return CaseInfos;
    }

    /// <summary>
    /// 项目的值处理,在反应中以及标记
    /// </summary>
    /// <param name="rec"></param>
    /// <param name="Language"></param>
    /// <returns></returns>
    private List<OBXShow> GetCaseInfoObxs(CaseInfo rec, int Language)
    {
      
      // Rebuilds rec.obxs from rec.obxsinfo. It looks up reference and linear limits for the pet's
      // species, age group, sex and unit system. It then scales each value into the system unit,
      // formats it with item-specific decimals, classifies it as low, normal or high, and computes
      // a Flag position for the result chart. It returns the list it stores in rec.obxs, or null
      // when any step throws.
      try
      {
        // Setting 13 selects the system unit: "英制单位" or "Common" give intUint 1, and anything else
        // gives 0. A missing setting makes Equals on null throw, and the method returns null.
        int intUint = 0;
        string SysVal8 = m_db.GetSysInfo(13, 1, Language).FirstOrDefault();
        if (SysVal8.Equals("英制单位") || SysVal8.Equals("Common"))
        {
          intUint = 1;
        }
        else
        {
          intUint = 0;
        }
        rec.obxs = new List<OBXShow>();
        int SampleUnit = 0;
        // Only the first result's unittype is read and taken as the unit of the whole sample; with
        // no results, SampleUnit stays 0.
        foreach (var t in rec.obxsinfo)//取出血样类型中的数据单位。
        {
          SampleUnit = t.unittype;
          break;
        }
        // bUnitFlag is true exactly when the system unit and the sample unit differ (1 and 0, or 0
        // and 1). That is the case in which each value is scaled below.
        bool bUnitFlag = false;
        if (intUint == 1 && SampleUnit == 1)
        {
          bUnitFlag = false;
        }
        else if (intUint == 1 && SampleUnit == 0)
        {
          bUnitFlag = true;
        }
        else if (intUint == 0 && SampleUnit == 1)
        {
          bUnitFlag = true;
        }
        else if (intUint == 0 && SampleUnit == 0)
        {
          bUnitFlag = false;
        }
        // Sorted again, so the rebuilt rows follow orderid whatever order the list currently has.
        rec.obxsinfo = rec.obxsinfo.OrderBy(a => a.orderid).ToList();
        //通过判断单位类型判断
        Dictionary<string, Plimit> upDowmLimit = new Dictionary<string, Plimit>();
        DateTime dtChkTime = StringToDateTime(rec.chktime);
        DateTime dtBirthday = StringToDateTime(rec.Birthday);
        // Months are counted from the year and month fields only, ignoring days. A pet born in
        // month 10 and checked in month 3 of the next year gives 1 × 12 + 3 − 10 = 5 months, so
        // ageType is 0; 7 months or more gives ageType 1.
        int nMonths = (dtChkTime.Year - dtBirthday.Year) * 12 + dtChkTime.Month - dtBirthday.Month;
        int ageType = 1;
        int sexType = 0;
        if (nMonths <= 6)
        {
          ageType = 0;
        }
        // sexType is 0 for male, 1 for female and 2 for everything else, compared
        // case-insensitively in both languages. A null sex throws, and the method returns null.
        if (rec.sex.ToUpper().Equals("MALE") || rec.sex.ToUpper().Equals("雄性"))
        {
          sexType = 0;
        }
        else if (rec.sex.ToUpper().Equals("FEMALE") || rec.sex.ToUpper().Equals("雌性"))
        {
          sexType = 1;
        }
        else
        {
          sexType = 2;
        }
        // English and Chinese reference tables are separate; the same table name is reused for the
        // G2En lookup below.
        string strTableNameProject = string.Empty;
        if (Language == 1)
        {
          strTableNameProject = "t_Project_En";
        }
        else
        {
          strTableNameProject = "t_Project";
        }
        // Species is rewritten on the row to the name GetSpecieasString returns for this language
        // before it is used in the query.
        rec.species = m_db.GetSpecieasString(rec.species, Language);
        // Reference rows are chosen by species, age group, sex and unit system together. Species
        // is escaped with DBAccess.SQLEscape; the other three are integers produced by this
        // method.
        string strWhere = "species='" + DBAccess.SQLEscape(rec.species) + "' and AgeType ='" + ageType + "' and Sex ='" + sexType + "' and UnitType = '" + intUint + "'";
        // Rows are read at indexes 1 to 6, matching the six selected columns in order: name,
        // lower, upper, unit, lower linear limit and upper linear limit.
        foreach (List<string> k in m_db.GetListListString("ProjectName,llimit,ulimit,unit,llimitLine,ulimitLine", strTableNameProject, strWhere))
        {
          double nLow, nUp,nLow_line,nUp_line;
          double.TryParse(k[2], out nLow);
          double.TryParse(k[3], out nUp);
          string sUnit = k[4];
          double.TryParse(k[5], out nLow_line);
          double.TryParse(k[6], out nUp_line);
          // A row is kept only if both limits are non-negative; an unparsable limit becomes 0 and
          // still passes. A repeated project name overwrites the earlier entry.
          if (nLow >= 0 && nUp >= 0)
          {
            upDowmLimit[k[1]] = new Plimit { Low = nLow, Up = nUp, sUnit = sUnit, Low_Line=nLow_line,Up_Line=nUp_line };
          }
        }
        // obxs is rebuilt from scratch on each call, so calling this again for the same row
        // replaces the list rather than appending to it.
        rec.obxs.Clear();///obx全部数据加入obxs
        for (int i = 0; i < rec.obxsinfo.Count; i++)
        {
          OBXShow newObx = new OBXShow();
          OBXInfo recAllInfo = rec.obxsinfo[i];
          string strTName = recAllInfo.tname;
          // hashMap comes from Init; an item missing from it leaves chinesename unset.
          if (hashMap.ContainsKey(strTName))
          {
            newObx.chinesename = hashMap[strTName];
          }
          double nLine_low=0;
          double nLine_up=0;
          double nLow = 0;
          double nUp = 0;
          // When limits exist, the source OBXInfo's srllimit and unit are overwritten, so it ends
          // up holding text such as "10-20" and the table's unit.
          if (upDowmLimit.ContainsKey(strTName))
          {
            nLow = upDowmLimit[strTName].Low;
            nUp = upDowmLimit[strTName].Up;
            nLine_low = upDowmLimit[strTName].Low_Line;
            nLine_up = upDowmLimit[strTName].Up_Line;
            recAllInfo.srllimit = nLow.ToString() + "-" + nUp.ToString();
            recAllInfo.unit = upDowmLimit[strTName].sUnit;
          }
          
          // A "---" result means no value. It is shown as "---" with tresult forced to "N", and
          // ratio items also drop their range and unit.
          if (recAllInfo.result.Contains("---"))///判断result是否包含“---”  
          {
            newObx.tname = strTName;
            newObx.result = "---";
            // These five names are ratio or product items. Throughout this method they never show
            // a reference range, arrow or Flag.
            if (strTName == "BUN/CRE" || strTName == "Na/K" || strTName == "ALB/GLOB" || strTName == "AST/ALT" || strTName == "Ca*PHOS")
            {
              newObx.srllimit = "";
              newObx.unit = "";
            }
            else
            {
              newObx.srllimit = recAllInfo.srllimit;
              newObx.unit = recAllInfo.unit;
            }
            newObx.Tip = "";
            recAllInfo.tresult = "N";
          }
          else
          {
            // A non-numeric result parses as 0.
            double nData;
            double.TryParse(recAllInfo.result, out nData);
            #region 单位转换
            double mRatio = 1;//单位转换，给下图标位置使用
            if (bUnitFlag)
            {
              // G2En is looked up per item by project name and read from index 1. When no row
              // exists, mRatio stays 1; when the text does not parse, TryParse sets it to 0.
              List<List<string>> tList = m_db.GetListListString("G2En", strTableNameProject, "ProjectName = '" + DBAccess.SQLEscape(strTName) + "'");
              if (tList.Count >= 1)
              {
                double.TryParse(tList[0][1], out mRatio);
              }
              // When the system unit is 0 the factor is inverted: G2En 2 turns a value of 10 into
              // 5, while with unit 1 the same value becomes 20. A factor of 0 or less is not
              // inverted.
              if (intUint == 0)
              {
                if (mRatio > 0)
                {
                  mRatio = 1 / mRatio;
                }
              }
            }
            // The limits need no scaling, because they were already queried for the system's
            // UnitType; only the measured value is converted.
            nData = nData * mRatio;
            #endregion
            // A zero value flagged "H" is shown as greater than the upper linear limit, for
            // example ">500" when nLine_up is 500. Without limits nLine_up is 0, and the text is
            // ">0".
            if (nData == 0 && recAllInfo.tresult == "H")
            {
              newObx.tname = strTName;
              newObx.result = ">" + nLine_up.ToString("f0");
            }
            else if (upDowmLimit.ContainsKey(strTName) && nData >= nLine_up)
            {
              // Values at or above the upper linear limit get a "*" name prefix and ">limit" text;
              // ratio items keep their plain name but show the same ">limit" text.
              if (strTName != "BUN/CRE" && strTName != "Na/K" && strTName != "ALB/GLOB" && strTName != "AST/ALT" && strTName != "Ca*PHOS")
              {
                newObx.tname = "*" + strTName;
                newObx.result = ">" + nLine_up.ToString("f0");
              }
              else
              {
                newObx.tname = strTName;
                if (nData >= nLine_up)
                {
                  newObx.result = ">" + nLine_up.ToString("f0");
                }
                else if(intUint ==0)
                {
                  if(strTName == "BUN/CRE" || strTName == "Na/K")
                  {
                    if (nData < 10)
                    {
                      newObx.result = nData.ToString("f1");
                    }
                    else
                    {
                      newObx.result = nData.ToString("f0");
                    }
                  }
                  else if(strTName == "ALB/GLOB" || strTName == "AST/ALT" || strTName == "Ca*PHOS")
                  {
                    newObx.result = nData.ToString("f2");
                  }
                  else
                  {
                    newObx.result = nData.ToString("f1");
                  }
                }
                else if(strTName == "BUN/CRE" || strTName == "Na/K")
                {
                  newObx.result = nData.ToString("f0");
                }
                else if(strTName == "ALB/GLOB" || strTName == "AST/ALT" || strTName == "Ca*PHOS")
                {
                  newObx.result = nData.ToString("f2");
                }
                else
                {
                  newObx.result = nData.ToString("f1");
                }
              }

            }
            else if (nData < 0)
            {
              // Negative values are shown as "---", which later also clears Flag and Tip.
              newObx.tname = strTName;
              newObx.result = "---";
            }
            else
            {
              newObx.tname = strTName;
              // Decimal places depend on item and unit system. In unit 0, ALT shows no decimals
              // from 10 upward (45.6 becomes "46") and 1 decimal below 10. UA switches at 100, PT,
              // APTT and TT are whole numbers, BUN shows 2 decimals below 10 and 1 otherwise, and
              // unlisted items show 1.
              if (intUint == 0) //默认常规单位
              {
                if (newObx.tname == "ALKP" || newObx.tname == "ALT" || newObx.tname == "AMY" || newObx.tname == "AST" ||
                    newObx.tname == "CK" || newObx.tname == "Cl" || newObx.tname == "CRE" || newObx.tname == "LDH" ||
                    newObx.tname == "Na" || newObx.tname == "CO2" || newObx.tname == "HCO3" || newObx.tname == "UA" || 
                    newObx.tname == "LPS"  || newObx.tname == "CHE" || newObx.tname == "BUN/CRE" ||
                    newObx.tname == "Na/K" || newObx.tname == "AG" || newObx.tname == "PT" || newObx.tname == "APTT" || newObx.tname == "TT")
                {
                  if (newObx.tname == "UA")
                  {if (nData < 100)
                    {
                      newObx.result = nData.ToString("f1");
                    }
                    else
                    {
                      newObx.result = nData.ToString("f0");
                    }
                  }
                  else if (newObx.tname == "PT" || newObx.tname == "APTT" || newObx.tname == "TT")
                  {
                    newObx.result = nData.ToString("f0");
                  }
                  else if (nData < 10)
                  {
                    newObx.result = nData.ToString("f1");
                  }
                  else
                  {
                    newObx.result = nData.ToString("f0");
                  }
                }
                else if (newObx.tname == "BUN" || newObx.tname == "Ca" ||newObx.tname == "CHOL" ||
                   newObx.tname == "TBIL" || newObx.tname == "DBIL" || newObx.tname == "GLU" || newObx.tname == "IBIL" ||
                   newObx.tname == "K" || newObx.tname == "Mg" || newObx.tname == "PHOS" || newObx.tname == "pH" || newObx.tname == "TRIG"
                   || newObx.tname == "ALB/GLOB" || newObx.tname == "AST/ALT" || newObx.tname == "Ca*PHOS" || newObx.tname == "LAC")
                {
                  if (newObx.tname == "BUN")
                  {
                    if (nData < 10)
                    {
                      newObx.result = nData.ToString("f2");
                    }
                    else
                    {
                      newObx.result = nData.ToString("f1");
                    }

                  }
                  else
                  {
                    newObx.result = nData.ToString("f2");
                  }
                }
                else
                {
                  newObx.result = nData.ToString("f1");
                }
              }
              else//国际单位
              {
                // The other unit system groups the items differently into whole-number,
                // two-decimal and one-decimal sets; UA and BUN show 2 decimals below 10 and 1 from
                // 10 upward.
                if (newObx.tname == "ALKP" || newObx.tname == "ALT" || newObx.tname == "AMY" || newObx.tname == "AST"  ||
                    newObx.tname == "CHOL" || newObx.tname == "CK" || newObx.tname == "Cl" || newObx.tname == "GLU" ||
                    newObx.tname == "LDH" || newObx.tname == "Na" || newObx.tname == "CO2" || newObx.tname == "HCO3" || newObx.tname == "CHE" ||
                    newObx.tname == "a-HBDH" || newObx.tname == "LPS" || newObx.tname == "TRIG" || newObx.tname == "BUN/CRE" ||
                    newObx.tname == "Na/K" || newObx.tname == "AG" || newObx.tname == "PT" || newObx.tname == "APTT" || newObx.tname == "TT")
                {
                  newObx.result = nData.ToString("f0");
                }
                else if (newObx.tname == "CRE" || newObx.tname == "DBIL" || newObx.tname == "IBIL" ||
                    newObx.tname == "K" || newObx.tname == "Mg" || newObx.tname == "PHOS" || newObx.tname == "TBIL" || newObx.tname == "pH" || newObx.tname == "CRP" ||
                    newObx.tname == "SAA" || newObx.tname == "ALB/GLOB" || newObx.tname == "AST/ALT" || newObx.tname == "Ca*PHOS" || newObx.tname == "LAC")
                {
                  newObx.result = nData.ToString("f2");
                }
                else if (newObx.tname == "UA")
                {
                  if (nData < 10)
                  {
                    newObx.result = nData.ToString("f2");
                  }
                  else
                  {
                    newObx.result = nData.ToString("f1");
                  }
                }
                else if (newObx.tname == "BUN")
                {
                  if (nData < 10)
                  {
                    newObx.result = nData.ToString("f2");
                  }
                  else
                  {
                    newObx.result = nData.ToString("f1");
                  }
                }
                else
                {
                  newObx.result = nData.ToString("f1");
                }
              }
              // GLOB is suppressed whenever ALB has no value or a negative one. A non-numeric ALB
              // result other than "---" makes double.Parse throw, and the method returns null.
              if (newObx.tname == "GLOB")
              {
                for (int j = 0; j < rec.obxsinfo.Count; j++)
                {
                  if (rec.obxsinfo[j].tname == "ALB")
                  {
                    if (rec.obxsinfo[j].result == "---")
                    {
                      newObx.result = "---";
                    }
                    else if (double.Parse(rec.obxsinfo[j].result) < 0)
                    {
                      newObx.result = "---";
                    }
                  }
                }
              }
            }
            // Classification uses the srllimit text, which may have been overwritten above, not
            // upDowmLimit; a record with a stored range but no table row is therefore still
            // classified.
            newObx.srllimit = recAllInfo.srllimit;
            newObx.Tip = "";
            // Only text that splits into exactly two parts is used, and "0-0" counts as no range,
            // giving "N". With "10-20": 9.5 is L, 15 and 20 are N, and 20.1 is H.
            string[] srllimits = recAllInfo.srllimit.Split('-');
            if (srllimits.Length == 2)
            {
              double nMin, nMax;
              double.TryParse(srllimits[0], out nMin);
              double.TryParse(srllimits[1], out nMax);
              if (nMin == 0 && nMax == 0)
              {
                recAllInfo.tresult = "N";
              }
              else if (nData >= nMin && nData <= nMax)
              {
                recAllInfo.tresult = "N";
              }
              else if (nData < nMin)
              {
                recAllInfo.tresult = "L";
              }
              else
              {
                recAllInfo.tresult = "H";
              }
            }
            // An empty tresult means no usable range text, so the value is placed within the
            // linear limits instead, on the 10–19 normal scale.
            if (recAllInfo.tresult == "")
            {
              newObx.Tip = "";
              int Flag = 5;//未找到默认值
              if (nData == nLine_low)
              {
                Flag = 10;
              }
              else if (nData == nLine_up)
              {
                Flag = 19;
              }
              else
              {
                if (nLine_up - nLine_low > 0)
                {
                  // Example: linear limits 0 and 500 with a value of 125 give (125/500) × 10 + 10
                  // = 12.5, truncated to 12. Results outside the scale are clamped to 10 or 19.
                  Flag = (int)(((nData - nLine_low) / (nLine_up - nLine_low)) * 10) + 10;////改成正常范围，正常范围标记超过范围后就不标记
                }
                if (Flag > 19)
                {
                  Flag = 19;
                }
                else if (Flag < 10)
                {
                  Flag = 10;
                }
              }
              newObx.Flag = Flag.ToString();
            }
            else if (recAllInfo.tresult == "L")
            {
              // Low values map onto 1–9. With range 10–20 and a value of 8, (8 − 10)/10 × 10 + 1 =
              // −1, which is clamped to 1. A zero-width range leaves the default of 5.
              newObx.Tip = "↓";
              int Flag = 5;//未找到默认值
              if (nUp - nLow > 0)
              {
                Flag = (int)(((nData - nLow) / (nUp - nLow)) * 10) + 1;
                if (Flag > 9)
                {
                  Flag = 9;
                }
                else if (Flag < 1)///增加判断结果为负数
                {
                  Flag = 1;
                }
              }
              newObx.Flag = Flag.ToString();
            }
            else if (recAllInfo.tresult == "H")
            {
              newObx.Tip = "↑";
              // High values map onto 20–29, measured from the lower limit. Range 10–20 with a
              // value of 25 gives 15/10 × 10 + 20 = 35, which is clamped to 29. A zero-width range
              // leaves 27.
              int Flag = 27;
              if (nUp - nLow > 0)
              {
                Flag = (int)(((nData - nLow) / (nUp - nLow)) * 10) + 20;
                if (Flag > 29)
                {
                  Flag = 29;
                }
                else if (Flag < 20)
                {
                  Flag = 20;
                }
              }
              newObx.Flag = Flag.ToString();
            }
            else
            {
              // Normal values map onto 10–19. Range 10–20 with a value of 15 gives 5/10 × 10 + 10
              // = 15; a value exactly at a limit gives 10 or 19.
              int Flag = 5;//未找到默认值
              if (nData == nLow)
              {
                Flag = 10;
              }
              else if (nData == nUp)
              {
                Flag = 19;
              }
              else
              {
                if (nUp - nLow > 0)
                {
                  Flag = (int)(((nData - nLow) / (nUp - nLow)) * 10) + 10;
                }
                if (Flag > 19)
                {
                  Flag = 19;
                }
                else if (Flag < 10)
                {
                  Flag = 10;
                }
              }
              newObx.Flag = Flag.ToString();
            }
            // A table row with both limits at 0 produces "0-0" above, and such items show no
            // range, arrow or Flag.
            if (recAllInfo.srllimit == "0-0")//没找到值，不显示参考值
            {
              newObx.Tip = "";
              newObx.srllimit = "";
              newObx.Flag = "";
            }
            // Ratio items always lose range, arrow and Flag here, whatever their classification,
            // and a negative value becomes "---".
            if (strTName == "BUN/CRE" || strTName == "Na/K" || strTName == "ALB/GLOB" || strTName == "AST/ALT" || strTName == "Ca*PHOS")
            {
              newObx.Tip = "";
              newObx.srllimit = "";
              newObx.Flag = "";
              if (nData < 0)
              {
                newObx.result = "---";
              }
            }
          }
          // This applies to every row, including the "---" branch, so a missing value never shows
          // an arrow or a chart position.
          if (newObx.result.Contains("---"))///判断result是否为---  
          {
            newObx.Flag = "";
            newObx.Tip = "";
          }
          // Init loads clinicalMap for the current language; items without an entry get an empty
          // string rather than null.
          if (clinicalMap.ContainsKey(strTName))
          {
            newObx.clinical = clinicalMap[strTName];
          }
          else
          {
            newObx.clinical = "";
          }
          // The unit comes from the table row when one matched, and otherwise from the record as
          // stored.
          newObx.unit = recAllInfo.unit;
          rec.obxs.Add(newObx);
        }
        return rec.obxs;
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.GetCaseInfoObxs() Exception：", exp);
        return null;
      }
    }
    /// <summary>
    /// Maps project names to Chinese names. It is reloaded by every Init and read by
    /// GetCaseInfoObxs to fill chinesename.
    /// </summary>
    private Dictionary<string, string> hashMap = new Dictionary<string, string>();
    /// <summary>
    /// Maps project names to clinical text in the current language. Init reloads it, so it follows
    /// language changes.
    /// </summary>
    private Dictionary<string, string> clinicalMap = new Dictionary<string, string>();
    /// <summary>
    /// 初始化页面的种属，样本类型，送检单位，检验员等信息
    /// </summary>
    public void Init(int Language)
    {
      try
      {
        //先获取到项目对应的中文名
        hashMap = m_db.GetProjectChineseMap();
        // The clinical map is loaded with the same Language argument as the combo lists below, so
        // all of them come from the same language.
        clinicalMap = m_db.GetClinicalMap(Language);
        //病例信息
        AnimalTypeBox.ItemsSource = m_db.GetPetList(Language);//种属
        // Each list is rebound and its selection cleared, so after Init no stale choice from the
        // previous record remains.
        AnimalTypeBox.SelectedIndex = -1;
        SexBox.ItemsSource = m_db.GetSysInfo(1, 2, Language);//性别
        SexBox.SelectedIndex = -1;
        SampleType.ItemsSource = m_db.GetSysInfo(3, 2, Language);//样本类型
        SampleType.SelectedIndex = -1;
        SenderBox.ItemsSource = m_db.GetSysInfo(4, 2, Language);//送检
        SenderBox.SelectedIndex = -1; 
        TesterBox.ItemsSource = m_db.GetSysInfo(5, 2, Language);//检验
        TesterBox.SelectedIndex = -1;
        CheckerBox.ItemsSource = m_db.GetSysInfo(6, 2, Language);//审核
        CheckerBox.SelectedIndex = -1;
        DiagnosisBox.ItemsSource = m_db.GetSysInfo(7, 2, Language);//诊断
        DiagnosisBox.SelectedIndex = -1;
        RemarkBox.ItemsSource = m_db.GetSysInfo(8, 2, Language);//备注
        RemarkBox.SelectedIndex = -1;

        if (Language == 1)
        {
          MainChinese.Visibility = Visibility.Hidden;
        }
        else
        {
          MainChinese.Visibility = Visibility.Visible;
        }

        string comboBoxDicYearStr = (string)this.TryFindResource("DicYear");
        string comboBoxDicMonthStr = (string)this.TryFindResource("DicMonth");
        string comboBoxDicDayStr = (string)this.TryFindResource("DicDay");

        // The unit names come from the active resource dictionary, so after LangChange they appear
        // in the new language; their order matches m_AgeUnit values 0, 1 and 2.
        AgeUint.Items.Clear();
        AgeUint.Items.Add(comboBoxDicYearStr);
        AgeUint.Items.Add(comboBoxDicMonthStr);
        AgeUint.Items.Add(comboBoxDicDayStr);
        AgeUint.SelectedIndex = -1;
        // Removing the handler before adding it keeps exactly one subscription, because Init runs
        // many times: every time a record list is shown and on every language change.
        AgeUint.SelectionChanged -= this.AgeUint_SelectionChanged;
        AgeUint.SelectionChanged += this.AgeUint_SelectionChanged;

        string strDicAge = (string)this.TryFindResource("Age");
        // The age column header names the unit the rows are built with; a value outside 0–2 leaves
        // the header unchanged.
        if (m_AgeUnit == 0)
        {
          AgeColumn.Text = strDicAge + "(" + comboBoxDicYearStr + ")";
        }
        else if(m_AgeUnit == 1)
        {
          AgeColumn.Text = strDicAge + "(" + comboBoxDicMonthStr + ")";
        }
        else if (m_AgeUnit == 2)
        {
          AgeColumn.Text = strDicAge + "(" + comboBoxDicDayStr + ")";
        }

        checkdateshow.Text = string.Empty;
        CaseNum.Text = string.Empty;
        PetName.Text = string.Empty;
        MasterName.Text = string.Empty;
        AgeTextBox.Text = string.Empty;
        SendCheckDate.Text = string.Empty;

      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.Init() Exception：", exp);
      }
    }

    /// <summary>
    /// 记录查询
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ShowLogPage(object sender, string e)
    {
      try
      {
        // Invoke blocks the caller (serial event, MQTT worker or sync thread) until the grid is
        // filled, so the update is complete when this method returns.
        this.Dispatcher.Invoke(new Action(() =>
        {
          // Init clears the edit fields first, because the previously selected row will no longer
          // be in the grid.
          this.Init(Language);
          // sender carries the List<RecordAllInfo> and the string argument is ignored. Anything
          // else makes the cast throw, and the catch logs it.
          List<CaseInfo> CaseInfos = GetCaseInfos((List<RecordAllInfo>)sender);
          dataRecords.ItemsSource = CaseInfos;
          // Results for every row are computed up front, so printing works even for rows the user
          // has never clicked.
          for (int i = 0; i < CaseInfos.Count; i++)
          {
            GetCaseInfoObxs(CaseInfos[i], Language);
          }
          CheckSelectAll.IsChecked = false;
        }));
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.ShowLogPage() Exception：", exp);
      }
    }

    /// <summary>
    /// 检验设备连接成功提示信号
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ShowMachineID(object sender, string e)
    {
      // Used both as an event handler and in direct calls; Invoke lets it be called from the
      // serial, MQTT worker or UI thread.
      this.Dispatcher.Invoke(new Action(() =>
      {
        TextMachineID.Text = e;
      }));
    }

    /// <summary>
    /// 检测是否有客户端连接操作
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void BtnConnect_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // Manual reconnect: serial mode probes the ports again, and network mode builds new
        // clients for both brokers even if they are still connected.
        if (RalviVex.SysStaticObject.UseDevId == "Line")
        {
          ConnectM();
        }
        else
        {
          Net_ConnectM();
          Net_ConnectNewMQBroker();
        }
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.BtnConnect_Click() Exception：", exp);
      }
    }

    /// <summary>
    /// 连接服务器
    /// </summary>
    public void Net_ConnectM()
    {
      try
      {
        // Replaces the client reference; the 10-second timer calls this whenever the current
        // client reports it is not connected.
        _client = null;
        qos_local_p = QoS.AtMostOnce;
        qos_local_s = QoS.AtMostOnce;
        string strDateTime = string.Format("{0:yyyyMMddHHmmss}", DateTime.Now);
        string sHostName = MqttHostName;		    //MQTT服务器
        string port = "1883";
        // The client ID is UseDevId plus a 14-digit timestamp, so each reconnect uses a new ID;
        // "D123" gets "D123" followed by yyyyMMddHHmmss.
        string cid = RalviVex.SysStaticObject.UseDevId + strDateTime;	//客户端ID
        string user = "";				                          //访问MQTT服务器的用户名
        string pwd = "";			                            //密码
        // The empty user name and password are passed straight to CreateClient.
        mqttConnectToServer(sHostName, port, cid, user, pwd);
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.Net_ConnectM() Exception：", exp);
      }

    }
    public void mqttConnectToServer(string addr, string port, string clientId, string userName, string passWord)
    {
      try
      {
        _client = MqttLib.MqttClientFactory.CreateClient("tcp://" + addr + ":" + port, clientId, userName, passWord);
        try
        {
          _client.Connect(true);

        }
        catch(Exception)
        {
          if (Language == 1)
          {
            UMessageBox.Show("Tip", "Connect Server Fail!", MessageBoxButton.OK);
          }
          else
          {
            UMessageBox.Show("提示", "连接服务器失败!", MessageBoxButton.OK);
          }
          // On failure the user sees a message in the current language and nothing is subscribed.
          // _client keeps the unconnected instance, so the reconnect timer sees IsConnected false
          // and tries again.
          return;
        }

        // Subscribes to the single topic bchip_mqtt_server; its messages go through the same queue
        // as those from the second broker.
        _client.Subscribe("bchip_mqtt_server", qos_local_s);
        _client.KeepAliveInterval = 60;
        // The handler is attached after Subscribe, and every reconnect creates a new client and
        // attaches it again.
        _client.PublishArrived += client_PublishArrived;
        Logger.WriteInfo("The MQTT server is connected successfully.");
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.mqttConnectToServer() Exception：", exp);
      }
    }

    /// <summary>
    /// 连接新MQBroker
    /// </summary>
    private void Net_ConnectNewMQBroker()
    {
      try
      {
        // Follows the same reconnect pattern as Net_ConnectM, but with account credentials, port
        // 9884 and a topic filter chosen per account.
        NewMQClient = null;
        qos_local_p = QoS.AtMostOnce;
        qos_local_s = QoS.AtMostOnce;
        string strDateTime = string.Format("{0:yyyyMMddHHmmss}", DateTime.Now);
        string strUser = string.Empty;
        string strPwd = string.Empty;
        string strClientId = string.Empty;

        OnlineUpdateAppHelper task = new OnlineUpdateAppHelper();
        // The application version becomes part of the client ID built below.
        string curversion = task.GetCurrentVersion();
        //标准账号和密码.
        if (RalviVex.SysStaticObject.UseDevId.Equals("admin"))
        {
          strClientId = "AnimalCDMS_Server";
          strUser = "AnimalCDMS_Server";
          strPwd = "YOUR_MQTT_PASSWORD"; 
        }
        else
        {
          strClientId = "AnimalCDMS_Client";
          strUser = "AnimalCDMS_Client";
          strPwd = "YOUR_MQTT_PASSWORD"; 
        }
        string sHostName = MqttHostName;		    //MQTT服务器
        string port = "9884";
        // The client ID has the form prefix.UseDevId.version.timestamp, for example
        // AnimalCDMS_Client.D123.<version>.<yyyyMMddHHmmss>; the timestamp keeps successive
        // reconnects distinct.
        string newClientID = strClientId + "." + RalviVex.SysStaticObject.UseDevId + "." +
                                 curversion +  "." + strDateTime;

        NewMQClient = MqttLib.MqttClientFactory.CreateClient("tcp://" + sHostName + ":" + port, newClientID, strUser, strPwd);
        try
        {
          NewMQClient.Connect(true);

        }
        catch (Exception)
        {
          if (Language == 1)
          {
            UMessageBox.Show("Tip", "Connect Server Fail!", MessageBoxButton.OK);
          }
          else
          {
            UMessageBox.Show("提示", "连接服务器失败!", MessageBoxButton.OK);
          }
          // Failure is handled as in mqttConnectToServer: a message is shown, nothing is
          // subscribed, and the timer retries later.
          return;
        }

        //admin订阅所有测试仪器
        if (RalviVex.SysStaticObject.UseDevId.Equals("admin"))
        {
          // In MQTT topic filters '+' matches exactly one level and '#' matches all remaining
          // levels, so admin receives device_data from every device.
          NewMQClient.Subscribe("bchip_mqtt/+/device_data/+/#", qos_local_s);
        }
        else//具体number也要订阅
        {
          // A device account subscribes only to its own number, which is UseDevId without its
          // first character: "D123" subscribes to bchip_mqtt/+/device_data/123/#.
          string strWildChar = RalviVex.SysStaticObject.UseDevId.Substring(1);
          NewMQClient.Subscribe("bchip_mqtt/+/device_data/" + strWildChar + "/#", qos_local_s);
        }
        NewMQClient.KeepAliveInterval = 60;
        // Both brokers share one handler; after this point nothing distinguishes which client
        // delivered a message.
        NewMQClient.PublishArrived += client_PublishArrived;
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.Net_ConnectNewMQBroker() Exception：", exp);
      }
    }

    /// <summary>
    /// 消息处理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public bool client_PublishArrived(object sender, PublishArrivedArgs e)
    {
      try
      {
        // Runs on the MQTT client's thread. It only copies the message into a new
        // PublishArrivedArgs and queues it, so database and file work never run on the client's
        // thread.
        lock (Lock)
        {
          PublishArrivedArgs eN = new PublishArrivedArgs(e.Topic, e.Payload, e.Retained, e.QualityOfService);
          EnqueueTask(eN);
        }
        // Returning true reports the message as handled as soon as it is queued; false is returned
        // only if queuing threw.
        return true;
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.client_PublishArrived() Exception：", exp);
        return false;
      }
    }

    /// <summary>
    /// 清空消息队列
    /// </summary>
    private void DisposeWorker()/// 清空消息队列
    {
      try
      {
        // A null item is the stop signal: Work returns when it dequeues it, after finishing every
        // message queued before it.
        EnqueueTask(null);
        // Join waits for the worker to finish, so _wh is closed only once the worker no longer
        // uses it.
        _worker.Join();
        _wh.Close();
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.DisposeWorker() Exception：", exp);
      }
    }

    /// <summary>
    /// 新MQTT消息处理
    /// </summary>
    /// <param name="e"></param>
    private void DoHandNewMQMsgWork(MqttLib.PublishArrivedArgs e)
    {
      // Handles the '|'-separated CMD_ messages. CMD_CHKRESULT carries a JSON result in field 2,
      // while the two file commands carry a device ID and a file name in fields 1 and 2, followed
      // by binary data. Anything else is only logged.
      try
      {
        string strMsg = Encoding.UTF8.GetString(e.Payload.TrimmedBuffer);
        // "inf." and "nan." in the text become "1000" before parsing. File payloads are written
        // from the raw buffer, so this replacement does not affect them.
        strMsg = strMsg.Replace("inf.", "1000");
        strMsg = strMsg.Replace("nan.", "1000");

        if (strMsg.Contains("CMD_CHKRESULT"))//消息处理。
        {
          // A well-formed result message has at least three fields, and the JSON is the third.
          string[] strSplited = strMsg.Split('|');
          if (strSplited.Length >= 3)
          {
            string strDeviceInfo = string.Empty;
            strMsg = strSplited[2];
            // Names such as ALB/GLOB, AST/ALT, BUN/CRE, Na/K and Ca*PHOS are rewritten, for
            // example to ALB_GLOB and Ca_multiply_PHOS, and "α-" loses its dash before JsonConvert
            // deserializes the text into NetRecord_DZ.
            strMsg = strMsg.Replace("/GLOB", "_GLOB");
            strMsg = strMsg.Replace("/ALT", "_ALT");
            strMsg = strMsg.Replace("/CRE", "_CRE");
            strMsg = strMsg.Replace("/K", "_K");
            strMsg = strMsg.Replace("α-", "α");
            strMsg = strMsg.Replace("*PHOS", "_multiply_PHOS");
            // When the JSON starts with a doubled brace, the first character is dropped so parsing
            // can continue. A string shorter than two characters throws here, and the catch logs
            // it.
            if (strMsg[1] == '{')
            {
              strMsg = strMsg.Substring(1);
              Logger.WriteError("Receive bad CHECKRESULT DATA from device:" + strDeviceInfo + " , with the sencond char is { ,but the [rogram is processed");
            }
            NetRecord_DZ netRec = JsonConvert.DeserializeObject<NetRecord_DZ>(strMsg);
            //我们设备上传的数据中checkdatatime
            //timestamp由时间戳改为时间格式
            if (Language == 1)
            {
              strDeviceInfo = "Device ID:" + netRec.machineid;
            }
            else
            {
              strDeviceInfo = "设备ID:" + netRec.machineid;
            }
            //转换为北京时间
            DateTime time = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            // chkdatetime is read as seconds: the 1970 epoch is converted to local time, the
            // seconds are added, and 8 hours are subtracted.
            DateTime dateTime = time.AddSeconds(double.Parse(netRec.chkdatetime.ToString()));
            dateTime = dateTime.AddHours(-8);
            // The 14-digit result is used as both the start and the end of the sync window below,
            // so only records with exactly this check time are pulled.
            string dateTimeStr = string.Format("{0:yyyyMMddHHmmss}", dateTime);
            // The admin account first stores the record in the remote MySQL database; only if that
            // succeeds is it synced into the local database and shown.
            if (RalviVex.SysStaticObject.UseDevId == "admin")
            {
              Logger.WriteInfo("CHKRESULT DATA:\n" + strMsg);
              bool nRet = m_db.NetMySql_NewRecord(netRec, "添加新纪录");
              if (!nRet)
              {
                Logger.WriteInfo("Receive CHECKRESULT DATA from device:" + strDeviceInfo + " , But failed to write data to the remote database");
                return;
              }
              Logger.WriteInfo("Receive CHECKRESULT DATA from device:" + strDeviceInfo + ", the data has been written to the remote Mysql DB.");

              bool nRet2 = m_db.NetMySql_SyncChkTime(dateTimeStr, dateTimeStr, netRec.machineid);
              if (!nRet2)
              {
                Logger.WriteInfo("Failed to synchronize CHKRESULT DATA to local");
                return;
              }
              // The records found for this check time replace the grid contents through
              // ShowLogPage.
              List<RecordAllInfo> Rec = m_db.FindRecord(dateTimeStr, null, null);
              ShowLogPage(Rec, null);
              ShowMachineID(null, strDeviceInfo);
              Logger.WriteInfo("CHKRESULT DATA is successfully synchronized to the local");
            }
            //一台设备上传了检验数据之后，只同步这一个设备的数据
            else if (RalviVex.SysStaticObject.UseDevId.Equals("D" + netRec.machineid.Trim()) || RalviVex.SysStaticObject.UseDevId.Equals("d" + netRec.machineid.Trim()))
            {
              // A device account acts only on its own results, matching UseDevId against "D" or
              // "d" plus the trimmed machine ID, and skips the remote insert that admin performs.
              bool nRet2 = m_db.NetMySql_SyncChkTime(dateTimeStr, dateTimeStr, netRec.machineid);
              if (!nRet2)
              {
                Logger.WriteInfo("Failed to synchronize CHKRESULT DATA to local");
                return;
              }
              List<RecordAllInfo> Rec = m_db.FindRecord(dateTimeStr, null, null);
              ShowLogPage(Rec, null);
              ShowMachineID(null, strDeviceInfo);
              Logger.WriteInfo("CHKRESULT DATA is successfully synchronized to the local");
            }
          }
          else
          {
            Logger.WriteInfo("Bad CMD_CHKRESULT msg");
          }
        }

        ////处理设备升级文件
        else if (strMsg.Contains("CMD_FILE_UPLOAD_TO_SERVER"))
        {
          // File messages need at least four fields. Field 1 is the device ID and field 2 the file
          // name, and together they build the target path.
          string[] strSplited = strMsg.Split('|');
          if (strSplited.Length >= 4)
          {
            string deviceID = strSplited[1];
            string fileName = strSplited[2];
            // byteTemp is a byte-for-byte copy of the payload, made through a hex string. The
            // search finds where the Search7zBytes sequence starts, and only the bytes from that
            // point on are written.
            byte[] byteTemp = StringToByteArray(BitConverter.ToString(e.Payload.TrimmedBuffer).Replace("-", ""));
            byte[] Search7zBytes = new byte[] { 0x37, 0x7A, 0xBC, 0xAF, 0x27, 0x1C };
            int indexOf = IndexOf(byteTemp, Search7zBytes);
            // The path is built from message fields, so IsUnderFolder checks it: a file name like
            // "..\..\x" resolves outside DeviceDataPath, and the message is dropped.
            string target = DeviceDataPath + "\\" + deviceID + "\\" + fileName; //目标文件绝对路径名
            if (!IsUnderFolder(DeviceDataPath, target))
            {
              Logger.WriteInfo("Bad CMD_FILE_UPLOAD_TO_SERVER msg");
              return;
            }
            string targetDir = Path.GetDirectoryName(target);//目标文件所在目录名
            Directory.CreateDirectory(targetDir); //若路径中所有的子目录都不存在，则创建路径中的所有目录
            using FileStream result = new FileStream(target, FileMode.Create);
            // FileMode.Create overwrites an existing file of the same name; the using declaration
            // also disposes the stream at the end of the block.
            result.Write(e.Payload.TrimmedBuffer, indexOf, e.Payload.TrimmedBuffer.Length - indexOf);
            result.Close();
            if (RalviVex.SysStaticObject.UseDevId == "admin")
            {
              Logger.WriteInfo("Receive FILE_UPLOAD_TO_SERVER DATA from device :" + deviceID
                                + ", the data has been written to the file.");
            }
          }
          else
          {
            Logger.WriteInfo("Bad CMD_FILE_UPLOAD_TO_SERVER msg");
          }
        }

        else if (strMsg.Contains("CMD_TMPDATA_FILES"))
        {
          string[] strSplited = strMsg.Split('|');
          if (strSplited.Length >= 6)
          {
            string deviceID = strSplited[1];
            string updatefileName = strSplited[2];
            byte[] byteTemp = StringToByteArray(BitConverter.ToString(e.Payload.TrimmedBuffer).Replace("-", ""));
            byte[] Search7zBytes = new byte[] { 0x37, 0x7A, 0xBC, 0xAF, 0x27, 0x1C };
            int indexOf = IndexOf(byteTemp, Search7zBytes);
            string dtstr = string.Format("{0:yyyyMMddHHmmss}", DateTime.Now);
            // Temporary data files get the current time as a prefix, so repeated uploads of the
            // same name from one device are kept side by side.
            string target = TempDataPath + "\\" + deviceID + "\\" + dtstr + "_" + updatefileName; //目标文件绝对路径名
            if (!IsUnderFolder(TempDataPath, target))
            {
              Logger.WriteInfo("Bad CMD_TMPDATA_FILES msg");
              return;
            }
            string targetDir = Path.GetDirectoryName(target);//目标文件所在目录名
            Directory.CreateDirectory(targetDir); //若路径中所有的子目录都不存在，则创建路径中的所有目录
            using FileStream result = new FileStream(target, FileMode.Create);
            result.Write(e.Payload.TrimmedBuffer, indexOf, e.Payload.TrimmedBuffer.Length - indexOf);
            result.Close();
            if (RalviVex.SysStaticObject.UseDevId == "admin")
            {
              Logger.WriteInfo("Receive TMPDATA_FILES DATA from device:" + deviceID
                                + ", the data has been written to the file.");
            }
          }
          else
          {
            Logger.WriteInfo("Bad CMD_TMPDATA_FILES msg");
          }
        }
        else
        {
          Logger.WriteInfo("Other raw data received from the device will not be processed: " + Encoding.UTF8.GetString(e.Payload.TrimmedBuffer));
        }

      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.DoHandNewMsgWork() Exception：", exp);
      }
    }

    /// <summary>
    /// 处理收到的数据
    /// </summary>
    /// <param name="e"></param>
    private void DoHandMsgWork(MqttLib.PublishArrivedArgs e)
    {
      // Entry point for every queued message. Payloads starting with "CMD" go to
      // DoHandNewMQMsgWork. The rest use the older layout, in which a marker such as
      // CMD_CHKRESULT.bchip_mqtt_server appears within the first 100 characters and the data
      // follows at fixed positions. strMsg is declared outside the try so that the catch can log
      // it.
      string strMsg = string.Empty;
      try
      {
        //开头是CMD?就是新数据.
        if (Encoding.UTF8.GetString(e.Payload.TrimmedBuffer).Substring(0, 3).Equals("CMD"))
        {
          // A payload shorter than three characters makes the Substring above throw; the catch
          // then logs it with an empty strMsg.
          DoHandNewMQMsgWork(e);
          return;
        }
        strMsg = Encoding.UTF8.GetString(e.Payload.TrimmedBuffer);
        // NUL characters are removed before searching, so the offsets below refer to the text
        // without them.
        strMsg = strMsg.Replace("\0", "");//转ASCII码为空的字符
        strMsg = strMsg.Replace("inf.", "1000");
        strMsg = strMsg.Replace("nan.", "1000");
        // The searches cover the first 100 characters, or all but the last character of a shorter
        // message; for a 40-character message Len is 39.
        int Len = strMsg.Length;
        if (Len < 100)
        {
          Len -= 1;
        }
        else
        {
          Len = 100;
        }
        // Messages with none of the three markers are dropped; only the admin account logs them in
        // full.
        if (!strMsg.Contains("CMD_CHKRESULT") && !strMsg.Contains("CMD_FILE_UPLOAD_TO_SERVER") && !strMsg.Contains("CMD_TMPDATA_FILES"))
        {
          if (RalviVex.SysStaticObject.UseDevId == "admin")
          {
            string strOrignalMsg = Encoding.UTF8.GetString(e.Payload.TrimmedBuffer);
            Logger.WriteInfo("An unrecognized message was received:\n" + strOrignalMsg);
          }
          return;
        }        
        // All the tests below use "> 0", so a marker found at position 0 is treated as absent.
        int index = strMsg.IndexOf("CMD_CHKRESULT.bchip_mqtt_server", 0, Len);
        int index2 = 0;
        int index3 = 0;
        // Only the admin account handles the file markers. A device account receiving one of them
        // falls through with index2 and index3 at 0 and does nothing.
        if (RalviVex.SysStaticObject.UseDevId == "admin")
        {
          index2 = strMsg.IndexOf("CMD_TMPDATA_FILES.bchip_mqtt_server", 0, Len);
          index3 = strMsg.IndexOf("CMD_FILE_UPLOAD_TO_SERVER.bchip_mqtt_server", 0, Len);
          // When a file marker is found, index is forced to 0, so the message is never also
          // treated as a result.
          if (index2 > 0 || index3 > 0)
          {
            index = 0;
          }
        }
        if (index > 0)
        {
          string strDeviceInfo = string.Empty;
          // The JSON runs from the first '{' inside the search window to the end of the message.
          int indexIdx = strMsg.IndexOf("{", 0, Len);
          strMsg = strMsg.Substring(indexIdx);
          strMsg = strMsg.Replace("/GLOB", "_GLOB");
          strMsg = strMsg.Replace("/ALT", "_ALT");
          strMsg = strMsg.Replace("/CRE", "_CRE");
          strMsg = strMsg.Replace("/K", "_K");
          strMsg = strMsg.Replace("α-", "α");
          if (strMsg[1] == '{')
          {
            strMsg = strMsg.Substring(1);
            Logger.WriteError("Receive bad CHECKRESULT DATA from device:" + strDeviceInfo + " , with the sencond char is { ,but the [rogram is processed");
          }
          NetRecord_DZ netRec = JsonConvert.DeserializeObject<NetRecord_DZ>(strMsg);
          //我们设备上传的数据中checkdatatime
          //timestamp由时间戳改为时间格式
          if (Language == 1)
          {
            strDeviceInfo = "Device ID:" + netRec.machineid;
          }
          else
          {
            strDeviceInfo = "设备ID:" + netRec.machineid;
          }
          //转换为北京时间
          DateTime time = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
          DateTime dateTime = time.AddSeconds(double.Parse(netRec.chkdatetime.ToString()));
          dateTime = dateTime.AddHours(-8);
          string dateTimeStr = string.Format("{0:yyyyMMddHHmmss}", dateTime);
          if (RalviVex.SysStaticObject.UseDevId == "admin")
          {
            Logger.WriteInfo("CHKRESULT DATA:\n" + strMsg);
            bool nRet = m_db.NetMySql_NewRecord(netRec, "添加新纪录");
            if (!nRet)
            {
              Logger.WriteInfo("Receive CHECKRESULT DATA from device:" + strDeviceInfo + " , But failed to write data to the remote database");
              return;
            }
            Logger.WriteInfo("Receive CHECKRESULT DATA from device:" + strDeviceInfo + ", the data has been written to the remote Mysql DB.");

            bool nRet2 = m_db.NetMySql_SyncChkTime(dateTimeStr, dateTimeStr, netRec.machineid);
            if (!nRet2)
            {
              Logger.WriteInfo("Failed to synchronize CHKRESULT DATA to local");
              return;
            }
            List<RecordAllInfo> Rec = m_db.FindRecord(dateTimeStr, null, null);
            ShowLogPage(Rec, null);
            ShowMachineID(null, strDeviceInfo);
            Logger.WriteInfo("CHKRESULT DATA is successfully synchronized to the local");
          }
          //一台设备上传了检验数据之后，只同步这一个设备的数据
          else if (RalviVex.SysStaticObject.UseDevId.Equals("D" + netRec.machineid.Trim()) || RalviVex.SysStaticObject.UseDevId.Equals("d" + netRec.machineid.Trim()))
          {
            bool nRet2 = m_db.NetMySql_SyncChkTime(dateTimeStr, dateTimeStr, netRec.machineid);
            if (!nRet2)
            {
              Logger.WriteInfo("Failed to synchronize CHKRESULT DATA to local");
              return;
            }
            List<RecordAllInfo> Rec = m_db.FindRecord(dateTimeStr, null, null);
            ShowLogPage(Rec, null);
            ShowMachineID(null, strDeviceInfo);
            Logger.WriteInfo("CHKRESULT DATA is successfully synchronized to the local");
          }
        }
        else if (index2 > 0)
        {
          // The offsets are fixed. The marker is 35 characters long, so the 6-character device ID
          // starts right after it, and the 21-character file name starts after one more separator
          // character (35 + 6 + 1 = 42).
          string deviceID = strMsg.Substring(index2 + 35, 6);
          string updatefileName = strMsg.Substring(index2 + 42, 21);
          byte[] byteTemp = StringToByteArray(BitConverter.ToString(e.Payload.TrimmedBuffer).Replace("-", ""));
          byte[] Search7zBytes = new byte[] { 0x37, 0x7A, 0xBC, 0xAF, 0x27, 0x1C };
          int indexOf = IndexOf(byteTemp, Search7zBytes);
          string dtstr = string.Format("{0:yyyyMMddHHmmss}", DateTime.Now);
          string target = TempDataPath + "\\" + deviceID + "\\" + dtstr + "_" + updatefileName; //目标文件绝对路径名
          if (!IsUnderFolder(TempDataPath, target))
          {
            Logger.WriteInfo("Bad CMD_TMPDATA_FILES msg");
            return;
          }
          string targetDir = Path.GetDirectoryName(target);//目标文件所在目录名
          Directory.CreateDirectory(targetDir); //若路径中所有的子目录都不存在，则创建路径中的所有目录
          using FileStream result = new FileStream(target, FileMode.Create);
          result.Write(e.Payload.TrimmedBuffer, indexOf, e.Payload.TrimmedBuffer.Length - indexOf);
          result.Close();
          if (RalviVex.SysStaticObject.UseDevId == "admin")
          {
            Logger.WriteInfo("Receive TMPDATA_FILES DATA from device:" + deviceID
                              + ", the data has been written to the file.");
          }
        }
        else if(index3 > 0)
        {
          // In upload messages the 6-character device ID starts two characters after the
          // 43-character marker, and a 15-character file name follows after one separator (45 + 6
          // + 1 = 52).
          string deviceID = strMsg.Substring(index3 + 45, 6);
          string fileName = strMsg.Substring(index3 + 52, 15);
          byte[] byteTemp = StringToByteArray(BitConverter.ToString(e.Payload.TrimmedBuffer).Replace("-", ""));
          byte[] Search7zBytes = new byte[] { 0x37, 0x7A, 0xBC, 0xAF, 0x27, 0x1C };
          int indexOf = IndexOf(byteTemp, Search7zBytes);
          string target = DeviceDataPath + "\\" + deviceID + "\\" + fileName; //目标文件绝对路径名
          if (!IsUnderFolder(DeviceDataPath, target))
          {
            Logger.WriteInfo("Bad CMD_FILE_UPLOAD_TO_SERVER msg");
            return;
          }
          string targetDir = Path.GetDirectoryName(target);//目标文件所在目录名
          Directory.CreateDirectory(targetDir); //若路径中所有的子目录都不存在，则创建路径中的所有目录
          using FileStream result = new FileStream(target, FileMode.Create);
          result.Write(e.Payload.TrimmedBuffer, indexOf, e.Payload.TrimmedBuffer.Length - indexOf);
          result.Close();
          if (RalviVex.SysStaticObject.UseDevId == "admin")
          {
            Logger.WriteInfo("Receive FILE_UPLOAD_TO_SERVER DATA from device :" + deviceID
                              + ", the data has been written to the file.");
          }
        }
      }
      catch (Exception exp)
      {
        // strMsg holds the text as far as it had been transformed when the exception occurred.
        Logger.WriteError("strMsg is:\n" + strMsg);
        Logger.WriteError("WinMain.DoHandMsgWork() Exception：", exp);
      }
    }

    /// <summary>
    /// 工作处理接受的数据
    /// </summary>
    private void Work()
    {
      try
      {
        // Each pass takes one item under the lock and processes it outside the lock, so
        // EnqueueTask is never held up by message handling; when the queue is empty, the loop
        // waits on _wh.
        while (true)
        {
          PublishArrivedArgs task = null;
          lock (_locker)
          {
            if (_tasks.Count > 0)
            {
              task = _tasks.Dequeue();
              // Returning on null ends the thread; items queued after the null are never
              // processed.
              if (task == null) return;
            }
          }
          // Work checks the queue again before every wait, so Sets that arrive while a long
          // message is being processed are not lost: the queue is drained item by item before the
          // loop waits again.
          if (task != null) { DoHandMsgWork(task);}
          else _wh.WaitOne();
        }
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.Work() Exception：", exp);
      }
    }

    /// <summary>
    /// 消息入队
    /// </summary>
    /// <param name="task">入队对象</param>
    private void EnqueueTask(PublishArrivedArgs task)/// 消息入队
    {
      try
      {
        // The event is signalled after the lock is released; because the worker checks the queue
        // before waiting, the item is found either way.
        lock (_locker)
        {
          _tasks.Enqueue(task);//Queue的入对列。
        }
        _wh.Set();
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.EnqueueTask() Exception：", exp);
      }
    }

    /// <summary>
    /// 时间戳转成时间
    /// </summary>
    /// <param name="timeStamp"></param>
    /// <returns></returns>
    public static DateTime MainGetTime(string timeStamp)
    {
      try
      {
        DateTime dtStart = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        // Appending seven zeros multiplies the seconds by 10,000,000, the number of ticks per
        // second: "60" becomes 600,000,000 ticks, one minute after the local-time epoch. A
        // non-numeric string throws and returns default(DateTime).
        long lTime = long.Parse(timeStamp + "0000000");
        TimeSpan toNow = new TimeSpan(lTime);
        return dtStart.Add(toNow);
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.MainGetTime() Exception：", exp);
        return new System.DateTime();
      }
    }

    /// <summary>
    /// 断开连接
    /// </summary>
    public void mqttDisonnectToServer()
    {
      try
      {
        // Returns early only when neither client exists; otherwise each connected client is
        // disconnected in turn.
        if (_client == null && NewMQClient == null)
        {
          return;
        }

        if (_client.IsConnected)
        {
          _client.Disconnect();
        }

        if (NewMQClient.IsConnected)
        {
          NewMQClient.Disconnect();
        }
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.mqttDisonnectToServer() Exception：", exp);
      }
    }

    /// <summary>
    /// 判断路径是否位于指定目录之下
    /// </summary>
    /// <param name="baseDir"></param>
    /// <param name="path"></param>
    /// <returns></returns>
    private static bool IsUnderFolder(string baseDir, string path)
    {
      // The trailing separator makes the prefix test match whole folder names: with base D:\PetDev
      // the root is "D:\PetDev\", so "D:\PetDev_Update\x" does not count as inside.
      string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
      // GetFullPath resolves ".." segments first, so "D:\PetDev\a\..\..\x" becomes "D:\x" and is
      // rejected; the comparison ignores case.
      return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// 寻找字节存储
    /// </summary>
    /// <param name="srcBytes"></param>
    /// <param name="searchBytes"></param>
    /// <returns></returns>
    internal int IndexOf(byte[] srcBytes, byte[] searchBytes)
    {
      try
      {
        // Null or empty inputs, or a pattern longer than the source, return -1 without searching.
        if (srcBytes == null)
        {
          return -1;
        }
        if (searchBytes == null)
        {
          return -1;
        }
        if (srcBytes.Length == 0)
        {
          return -1;
        }
        if (searchBytes.Length == 0)
        {
          return -1;
        }
        if (srcBytes.Length < searchBytes.Length)
        {
          return -1;
        }
        // A plain scan: at each position whose byte equals the first pattern byte, the rest of the
        // pattern is compared byte by byte, and the start of the first full match is returned.
        for (int i = 0; i < srcBytes.Length - searchBytes.Length; i++)
        {
          if (srcBytes[i] == searchBytes[0])
          {
            if (searchBytes.Length == 1) { return i; }
            bool flag = true;
            for (int j = 1; j < searchBytes.Length; j++)
            {
              if (srcBytes[i + j] != searchBytes[j])
              {
                flag = false;
                break;
              }
            }
            if (flag)
            {
              return i;
            }
          }
        }
        return -1;
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.IndexOf() Exception：", exp);
        return -1;
      }
    }

    /// <summary>
    /// 字符串转换为字节数组
    /// </summary>
    /// <param name="hex"></param>
    /// <returns></returns>
    public static byte[] StringToByteArray(string hex)
    {
      try
      {
        // Each pair of hex digits becomes one byte, so "0A1F" gives {0x0A, 0x1F}. A pair that is
        // not hex ends the loop in the inner catch, which returns the bytes converted so far with
        // zeros after them.
        int numberChars = hex.Length;
        byte[] bytes = new byte[numberChars / 2];
        try
        {
          for (int i = 0; i < numberChars; i += 2)
          {
            bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
          }
        }
        catch (Exception)
        {

        }
        return bytes;
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.StringToByteArray() Exception：", exp);
        return null;
      }
    }

    /// <summary>
    /// 串口连接测试机,串口初始化
    /// </summary>
    public void ConnectM()
    {
      try
      {
        // Starts from a clean state: hl7's records are cleared and the shown device ID is blanked,
        // so a failed probe leaves no old ID on screen.
        hl7.ClearRecords();
        TextMachineID.Text = "";
        bool deviceFound = false;
        // Every available port is tried in order, and the first one that answers correctly is
        // kept.
        string[] ArryPort = Com.getSerials();
        string Tip = string.Empty;
        string Toast = string.Empty;
        string DeviceID = string.Empty;
        string strProgress = string.Empty;
        if (Language == 1)
        {
          Toast = "No serial port available";
          Tip = "Tip";
          DeviceID = "Device ID:";
          strProgress = "Successful connection!";
        }
        else
        {
          Toast = "无可用串口!";
          Tip = "提示";
          DeviceID = "设备ID:";
          strProgress = "连接成功 ！";
        }
        if (ArryPort.Length == 0)
        {
          UMessageBox.Show(Tip, Toast, MessageBoxButton.OK);
          return;
        }
        else
        {
          // The receive delegate is off while probing, so the probe replies come back through
          // SendCommand's buffer instead of going to hl7. It is switched back on only for the port
          // that answered.
          Com.EnableRecvDelegate(false);
          foreach (string s in ArryPort)
          {
            // Each port is set up with the arguments 115200, 8 and 1, and the reply is read into a
            // 64-byte buffer with a wait argument of 200.
            Com.setSerialPort(s, 115200, 8, 1);
            byte[] pBuffer = new byte[64];
            Com.SendCommand(Encoding.Default.GetBytes(MSG_CONNECT), ref pBuffer, 200);
            string str = Encoding.Default.GetString(pBuffer);
            // A valid reply looks like "MSG_CONNECT123456END": "END" is at position 17, so the ID
            // is the 17 − 11 = 6 characters after the 11-character prefix, here "123456".
            if (str.StartsWith(MSG_CONNECT))
            {
              int pos = str.IndexOf("END");
              if (pos > 1)
              {
                string id = DeviceID + str.Substring(MSG_CONNECT.Length, pos - MSG_CONNECT.Length);
                this.ShowMachineID(null, id);//设备连接成功
                // On success the method returns at once, leaving this port set on Com, so the
                // remaining ports are not touched.
                Com.EnableRecvDelegate(true);
                deviceFound = true;
                UMessageBox.Show(Tip, strProgress, MessageBoxButton.OK);
                return;
              }
            }
          }
          string strNoFindMachine = (string)this.TryFindResource("DicNoFindMachine");
          if (!deviceFound)
          {
            UMessageBox.Show(Tip, strNoFindMachine, MessageBoxButton.OK);
          }
        }
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.ConnectM() Exception：", exp);
      }
    }

    /// <summary>
    /// 数据同步
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void BtnSynchronism_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        Synchronization syn = new Synchronization();
        if (syn.ShowDialog() == true)//时间转化成时间戳
        {
          // A date picker with no selection falls back to today; Get1970ToNowSeconds then turns
          // both dates into seconds.
          DateTime StartDate = syn.StartDate.SelectedDate ?? DateTime.Today;
          DateTime EndDate = syn.EndDate.SelectedDate ?? DateTime.Today;
          long start = Get1970ToNowSeconds(StartDate);
          long end = Get1970ToNowSeconds(EndDate);

          if (RalviVex.SysStaticObject.UseDevId.Equals("Line"))
          {
            hl7.ClearRecords();//计算机与测试仪连接上后获取当前时间，发送同步时间戳
            // In serial mode the device is asked to resend its records. The message is
            // "MSG_M_TIMESTAMP_" followed by both values zero-padded to 10 digits, and the records
            // arrive later through hl7's events.
            Com.SendData("MSG_M_TIMESTAMP_" + start.ToString("D10") + "_" + end.ToString("D10"));
            return;
          }
          else
          {
            // A second sync is refused while SyncDataIng is true.
            if (SyncDataIng)
            {
              UMessageBox.Show((string)this.TryFindResource("Tip"), (string)this.TryFindResource("DicSyncDataIng"), MessageBoxButton.OK);
              return;
            }
            else
            {
              ProgressBar1.Visibility = Visibility.Visible;//显示进度条
              SyncWait.Visibility = Visibility.Visible;//显示进度百分比

              // The struct carries the dates and the current UseDevId to ThreadMethod, which syncs
              // from the start date up to one day after the end date.
              StartEndDateTime tempSDT = new StartEndDateTime();
              tempSDT.StartDateTime = StartDate;
              tempSDT.EndDateTime = EndDate;
              tempSDT.DeviceID = RalviVex.SysStaticObject.UseDevId;

              // The sync runs on its own thread; ThreadMethod hides the progress bar shown above
              // when it finishes or fails.
              Thread syncThread = new Thread(ThreadMethod);
              syncThread.Start(tempSDT);
            }
          }
        }
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.BtnSynchronism_Click() Exception：", exp);
      }
    }

    /// <summary>
    /// 程序启动年月日格式化
    /// </summary>
    private void Synchronism_Today()
    {
      try
      {
        // Runs the same steps as BtnSynchronism_Click once at startup, with today as both start
        // and end, so ThreadMethod covers today up to tomorrow.
        DateTime StartDate = System.DateTime.Today;
        DateTime EndDate = System.DateTime.Today;
        long start = Get1970ToNowSeconds(StartDate);
        long end = Get1970ToNowSeconds(EndDate);

        if (RalviVex.SysStaticObject.UseDevId.Equals("Line"))
        {
          hl7.ClearRecords();//计算机与测试仪连接上后获取当前时间，发送同步时间戳
          Com.SendData("MSG_M_TIMESTAMP_" + start.ToString("D10") + "_" + end.ToString("D10"));
          return;
        }
        else
        {
          if (SyncDataIng)
          {
            UMessageBox.Show((string)this.TryFindResource("Tip"), (string)this.TryFindResource("DicSyncDataIng"), MessageBoxButton.OK);
            return;
          }
          else
          {
            ProgressBar1.Visibility = Visibility.Visible;//显示进度条
            SyncWait.Visibility = Visibility.Visible;//显示进度百分比

            StartEndDateTime tempSDT = new StartEndDateTime();
            tempSDT.StartDateTime = StartDate;
            tempSDT.EndDateTime = EndDate;
            tempSDT.DeviceID = RalviVex.SysStaticObject.UseDevId;

            Thread syncThread = new Thread(ThreadMethod);
            syncThread.Start(tempSDT);
          }
        }
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.BtnSynchronism_Click() Exception：", exp);
      }
    }

    /// <summary>
    /// 时间戳转化格式全体年月日时分秒
    /// </summary>
    /// <param name="dt"></param>
    /// <returns></returns>
    private long Get1970ToNowSeconds(DateTime dt)
    {
      try
      {
        long cnt1970100ns = 621355968000000000;//1970年1月1日零点对应的Ticks
        // Ticks are 100-ns units, so dividing by 10,000,000 gives whole seconds: a time one day
        // after the epoch gives 864,000,000,000 / 10,000,000 = 86,400. dt is used as is, with no
        // time-zone conversion.
        return ((dt.Ticks - cnt1970100ns) / 10000000);
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.Get1970ToNowSeconds() Exception：", exp);
        return -1;
      }
    }

    /// <summary>
    /// 备份恢复数据库
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void BtnBackup_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // Blocked while SyncDataIng is true, like record edits and new syncs.
        if (SyncDataIng)
        {
          UMessageBox.Show((string)this.TryFindResource("Tip"), (string)this.TryFindResource("DicSyncDataIng"), MessageBoxButton.OK);
        }
        else
        {
          BackupWindow backupWindow = new BackupWindow(Language);
          backupWindow.ShowDialog();
        }
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.BtnBackup_Click() Exception：", exp);
      }
    }

    /// <summary>
    /// 历史记录查询
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void BtnFind_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        QueryResults mw = new QueryResults(Language);
        // The query dialog passes its results through the same ShowLogPage used for incoming data.
        mw.PassDataBetweenForm += ShowLogPage;
        mw.ShowDialog();
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.BtnFind_Click() Exception：", exp);
      }
    }

    /// <summary>
    /// 系统设置
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void BtnSetting_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // The language is read again from setting 11 before the window opens, so the settings
        // window uses the stored language even if it differs from the current one.
        string SysVal1 = m_db.GetSysInfo(11, 1, 0).FirstOrDefault();
        if ("英文".Equals(SysVal1))
        {
          Language = 1;
        }
        else
        {
          Language = 0;
        }
        SystemSet ss = new SystemSet(Language);
        ss.Owner = this;
        ss.ShowDialog();
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.BtnSetting_Click() Exception：", exp);
      }
    }

    /// <summary>
    /// 关于我们
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void BtnHelp_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        about ab = new about(Language);
        ab.ShowDialog();
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.BtnHelp_Click() Exception：", exp);
      }
    }

    /// <summary>
    /// 退出程序
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void BtnExit_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        this.Close();
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.BtnExit_Click() Exception：", exp);
      }
    }

    public void LangChange()
    {
      try
      {
        // The whole switch runs on the UI thread because it changes application resources and
        // controls. It toggles between the two languages instead of reading the setting.
        this.Dispatcher.Invoke(new Action(() =>
        {
          string requestedCulture = string.Empty;
          List<ResourceDictionary> list = new List<ResourceDictionary>();
          // The merged dictionaries are copied first, so the one to move can be found by its
          // Source path.
          foreach (ResourceDictionary res in System.Windows.Application.Current.Resources.MergedDictionaries)
            list.Add(res);
          if (Language == 0)
          {
            requestedCulture = @"Resources\en-us.xaml";
            Language = 1;
          }
          else
          {
            requestedCulture = @"Resources\zh-cn.xaml";
            Language = 0;
          }
          // The matching dictionary is moved to the end of MergedDictionaries. WPF resolves a key
          // from the last merged dictionary that defines it, so the strings of the chosen language
          // take effect.
          ResourceDictionary lang = list.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));
          Application.Current.Resources.MergedDictionaries.Remove(lang);
          Application.Current.Resources.MergedDictionaries.Add(lang);
          this.Init(Language);
          // After the switch, the database connection is closed and reopened through DbChangeConn.
          m_db.close();
          m_db.DbChangeConn();
          // The machine ID text is translated by swapping its prefix, so "设备ID:123" becomes
          // "Device ID:123" and back.
          if (Language == 1)
          {
            MainChinese.Visibility = Visibility.Hidden;
            TextMachineID.Text = TextMachineID.Text.Replace("设备", "Device ");
          }
          else
          {
            MainChinese.Visibility = Visibility.Visible;
            TextMachineID.Text = TextMachineID.Text.Replace("Device ", "设备");
          }
        }));

        // After the Invoke returns, both grids are unbound and Init runs a second time, so rows
        // built in the old language disappear.
        dataResult.ItemsSource = null;
        dataRecords.ItemsSource = null;
        this.Init(Language);
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.LangChange() Exception：", exp);
      }
    }

    /// <summary>
    /// 获取患者的信息
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DataRecords_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      try
      {
        CaseInfo selected_ci;
        if ((selected_ci = this.dataRecords.SelectedItem as CaseInfo) != null)//把指针指向过的所有数据导入编辑文本框的数据
        {
          // Results are recomputed on every selection, so a change to a setting such as the unit
          // system shows up when the row is clicked again.
          List<OBXShow> caseInfoObxs = GetCaseInfoObxs(selected_ci, Language);
          // Setting ItemsSource to null first forces the grid to rebind even when GetCaseInfoObxs
          // returned the same list object.
          this.dataResult.ItemsSource = null;
          this.dataResult.ItemsSource = caseInfoObxs;
          InitEditInfo(selected_ci);
        }
        else
        {
          this.dataResult.ItemsSource = null;
        }
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.DataRecords_SelectionChanged() Exception：", exp);
      }
    }

    /// <summary>
    /// 编辑信息
    /// </summary>
    /// <param name="ci"></param>
    private void InitEditInfo(CaseInfo ci)
    {
      try
      {
        checkdateshow.Text = ci.chktime;
        AnimalTypeBox.Text = ci.species;
        CaseNum.Text = ci.CaseNum;
        MasterName.Text = ci.mastername;
        PetName.Text = ci.petname;
        AgeTextBox.Text = ci.Age;
        SampleType.Text = ci.swatchtype;
        SexBox.Text = ci.sex;
        SenderBox.Text = ci.OrderingProvider;
        SendCheckDate.Text = ci.SpecimenReceivedTime;
        TesterBox.Text = ci.Tester;
        CheckerBox.Text = ci.Checker;
        DiagnosisBox.Text = ci.Diagnosis;
        RemarkBox.Text = ci.Remark;
        // The unit combo is set to m_AgeUnit; when the index changes, this raises
        // AgeUint_SelectionChanged, which rewrites the age box from AgeDays.
        this.AgeUint.SelectedIndex = m_AgeUnit;
        int intTemp;
        // A numeric SampleTraits is a bit mask, and only its low three bits are read: 1 is
        // icterus, 2 hemolysis and 4 lipemia. So 5 = 1 + 4 gives icterus and lipemia, and 9 & 7 =
        // 1 gives icterus alone. Non-numeric text is handled as words below.
        if (int.TryParse(ci.SampleTraits, out intTemp))
        {
          // ci.SampleTraits is overwritten with the text, so a later call sees words rather than
          // the number, and the translation below handles them.
          switch (intTemp & 0x07)
          {
            case 0://未被污染组合
              ci.SampleTraits = "";
              break;
            case 1://黄疸组合
              if (Language == 1)
              {
                ci.SampleTraits = "Icterus";
              }
              else
              {
                ci.SampleTraits = "黄疸";
              }
              break;
            case 2://溶血组合
              if (Language == 1)
              {
                ci.SampleTraits = "Hemolysis";
              }
              else
              {
                ci.SampleTraits = "溶血";
              }
              break;
            case 3://黄疸组合加溶血组合
              if (Language == 1)
              {
                ci.SampleTraits = "Icterus Hemolysis";
              }
              else
              {
                ci.SampleTraits = "黄疸 溶血";
              }
              break;
            case 4://脂血组合
              if (Language == 1)
              {
                ci.SampleTraits = "Lipemia";
              }
              else
              {
                ci.SampleTraits = "脂血";
              }
              break;
            case 5://黄疸组合加脂血组合
              if (Language == 1)
              {
                ci.SampleTraits = "Icterus Lipemia";
              }
              else
              {
                ci.SampleTraits = "黄疸 脂血";
              }
              break;
            case 6://溶血组合加脂血组合
              if (Language == 1)
              {
                ci.SampleTraits = "Hemolysis Lipemia";
              }
              else
              {
                ci.SampleTraits = "溶血 脂血";
              }
              break;
            case 7://黄疸组合加溶血组合加脂血
              if (Language == 1)
              {
                ci.SampleTraits = "Icterus Hemolysis Lipemia";
              }
              else
              {
                ci.SampleTraits = "黄疸 溶血 脂血";
              }
              break;
            default:
              ci.SampleTraits = "";
              break;
          }
        }
        // Text already in the other language is translated by checking which of the three words it
        // contains; text containing none of them is kept as it is.
        if (Language == 1)
        {
          if (ci.SampleTraits.Contains("黄疸") && ci.SampleTraits.Contains("溶血") && ci.SampleTraits.Contains("脂血"))
          {
            ci.SampleTraits = "Icterus Hemolysis Lipemia";
          }
          else if (!ci.SampleTraits.Contains("黄疸") && ci.SampleTraits.Contains("溶血") && ci.SampleTraits.Contains("脂血"))
          {
            ci.SampleTraits = "Hemolysis Lipemia";
          }
          else if (ci.SampleTraits.Contains("黄疸") && !ci.SampleTraits.Contains("溶血") && ci.SampleTraits.Contains("脂血"))
          {
            ci.SampleTraits = "Icterus Lipemia";
          }
          else if (ci.SampleTraits.Contains("黄疸") && ci.SampleTraits.Contains("溶血") && !ci.SampleTraits.Contains("脂血"))
          {
            ci.SampleTraits = "Icterus Hemolysis";
          }
          else if (ci.SampleTraits.Contains("黄疸") && !ci.SampleTraits.Contains("溶血") && !ci.SampleTraits.Contains("脂血"))
          {
            ci.SampleTraits = "Icterus";
          }
          else if (!ci.SampleTraits.Contains("黄疸") && ci.SampleTraits.Contains("溶血") && !ci.SampleTraits.Contains("脂血"))
          {
            ci.SampleTraits = "Hemolysis";
          }
          else if (!ci.SampleTraits.Contains("黄疸") && !ci.SampleTraits.Contains("溶血") && ci.SampleTraits.Contains("脂血"))
          {
            ci.SampleTraits = "Lipemia";
          }

          // Sample type translation covers only the three known types; any other value is left
          // unchanged.
          if (ci.swatchtype.Equals("全血"))
          {
            ci.swatchtype = "Whole Blood";
          }
          else if (ci.swatchtype.Equals("血浆"))
          {
            ci.swatchtype = "Plasma";
          }
          else if (ci.swatchtype.Equals("血清"))
          {
            ci.swatchtype = "Serum";
          }
        }
        else
        {
          if (ci.SampleTraits.Contains("Icterus") && ci.SampleTraits.Contains("Hemolysis") && ci.SampleTraits.Contains("Lipemia"))
          {
            ci.SampleTraits = "黄疸 溶血 脂血";
          }
          else if (!ci.SampleTraits.Contains("Icterus") && ci.SampleTraits.Contains("Hemolysis") && ci.SampleTraits.Contains("Lipemia"))
          {
            ci.SampleTraits = "溶血 脂血";
          }
          else if (ci.SampleTraits.Contains("Icterus") && !ci.SampleTraits.Contains("Hemolysis") && ci.SampleTraits.Contains("Lipemia"))
          {
            ci.SampleTraits = "黄疸 脂血";
          }
          else if (ci.SampleTraits.Contains("Icterus") && ci.SampleTraits.Contains("Hemolysis") && !ci.SampleTraits.Contains("Lipemia"))
          {
            ci.SampleTraits = "黄疸 溶血";
          }
          else if (ci.SampleTraits.Contains("Icterus") && !ci.SampleTraits.Contains("Hemolysis") && !ci.SampleTraits.Contains("Lipemia"))
          {
            ci.SampleTraits = "黄疸";
          }
          else if (!ci.SampleTraits.Contains("Icterus") && ci.SampleTraits.Contains("Hemolysis") && !ci.SampleTraits.Contains("Lipemia"))
          {
            ci.SampleTraits = "溶血";
          }
          else if (!ci.SampleTraits.Contains("Icterus") && !ci.SampleTraits.Contains("Hemolysis") && ci.SampleTraits.Contains("Lipemia"))
          {
            ci.SampleTraits = "脂血";
          }

          if (ci.swatchtype.ToUpper().Equals("WHOLE BLOOD"))
          {
            ci.swatchtype = "全血";
          }
          else if (ci.swatchtype.ToUpper().Equals("PLASMA"))
          {
            ci.swatchtype = "血浆";
          }
          else if (ci.swatchtype.Equals("Serum"))
          {
            ci.swatchtype = "血清";
          }
        }
        SampleType.Text = ci.swatchtype;
        SampleTraits.Text = ci.SampleTraits;

      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.InitEditInfo() Exception：", exp);
      }
    }

    /// <summary>
    /// 更改记录
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void btnUpdateRecord_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // Edits are refused while a sync is running.
        if (SyncDataIng)
        {
          UMessageBox.Show((string)this.TryFindResource("Tip"), (string)this.TryFindResource("DicSyncDataIng"), MessageBoxButton.OK);
        }
        else
        {
          string strChkTime = string.Empty;
          // The unit system is read again from setting 13, as in GetCaseInfoObxs, and passed to
          // UpdateRecord.
          string SysVal3 = m_db.GetSysInfo(13, 1, Language).FirstOrDefault();
          int intUint = 0;
          if (SysVal3.Equals("英制单位") || SysVal3.Equals("Common"))
          {
            intUint = 1;
          }
          else
          {
            intUint = 0;
          }
          CaseInfo record;
          // The selected row object itself is changed, so the grid's row holds the edited values
          // even if saving fails.
          if ((record = this.dataRecords.SelectedItem as CaseInfo) != null)
          {
            record.species = AnimalTypeBox.Text;
            record.CaseNum = CaseNum.Text;
            record.petname = PetName.Text;
            record.mastername = MasterName.Text;
            record.sex = SexBox.Text;
            record.swatchtype = SampleType.Text;
            record.OrderingProvider = SenderBox.Text;
            // Dates typed as "yyyy-MM-dd HH:mm:ss" are stored back in the 14-digit form.
            record.SpecimenReceivedTime = Replacestring(SendCheckDate.Text);
            record.Tester = TesterBox.Text;
            record.Checker = CheckerBox.Text;
            record.Diagnosis = DiagnosisBox.Text;
            record.Remark = RemarkBox.Text;
            record.chktime = Replacestring(checkdateshow.Text);
            float nAge;
            float.TryParse(AgeTextBox.Text, out nAge);
            record.Age = AgeTextBox.Text;
            // AgeDays is rebuilt from the whole part of the typed age: "2.5" years gives (int)2.5
            // × 360 = 720 days, and "3" months gives 90 days. With no unit selected, AgeDays keeps
            // its old value.
            if(AgeUint.SelectedIndex == 0)
            {
            record.AgeDays = 360 * (int)nAge;
            }
            else if(AgeUint.SelectedIndex == 1)
            {
              record.AgeDays = 30 * (int)nAge;

            }
            else if(AgeUint.SelectedIndex == 2)
            {
            record.AgeDays = (int)nAge;
            }
            string strTips = (string)this.TryFindResource("DicSaveSucess");
            string strDicTip = (string)this.TryFindResource("Tip");
            // A null sender skips the database write, so the method can be called just to refresh
            // the list.
            if (sender != null)
            {
              try
              {
                m_db.UpdateRecord(record, intUint, Language);
                UMessageBox.Show(strDicTip, strTips, MessageBoxButton.OK);
              }
              catch (Exception)
              {
                strTips = (string)this.TryFindResource("DicSaveFail");
                UMessageBox.Show(strDicTip, strTips, MessageBoxButton.OK);
              }
            }
            strChkTime = record.chktime;
            // After a one-second pause the records for the edited check time are reloaded, which
            // rebuilds the grid and clears the selection.
            Thread.Sleep(1000);
            List<RecordAllInfo> Rec = m_db.FindRecord(strChkTime, null, null);
            ShowLogPage(Rec, null);
          }
        }
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.btnUpdateRecord_Click() Exception：", exp);
      }
    }

    /// <summary>
    /// 展示所有记录
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void BtnShowAllRecords_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        DateTime dt1 = System.DateTime.Now;
        DateTime dt2 = System.DateTime.Now.AddDays(1);
        // Shows today's records, from today 00:00:00 up to tomorrow 00:00:00, both in the 14-digit
        // form.
        string strStart = dt1.ToString("yyyyMMdd") + "000000";
        string strEnd = dt2.ToString("yyyyMMdd") + "000000";
        List<RecordAllInfo> Rec = m_db.FindRecord(strStart, strEnd, null);
        ShowLogPage(Rec, null);
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.BtnShowAllRecords_Click() Exception：", exp);
      }
    }

    /// <summary>
    /// 结果打印
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void BtnPrintPreview_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // Only the first checked case is previewed, even when several are checked.
        List<CaseInfo> lstCaseInfo = this.dataRecords.ItemsSource as List<CaseInfo>;
        bool boolTemp1 = true;
        string strTips = (string)this.FindResource("NO Report Selected");
        string strDicTip = (string)this.FindResource("Tip");
        if (lstCaseInfo == null)
        {
          UMessageBox.Show(strDicTip, strTips, MessageBoxButton.OK);
          return;
        }
        // An empty list also counts as nothing selected.
        if (lstCaseInfo.Count > 0)
        {
          foreach (CaseInfo ci in lstCaseInfo)
          {
            if (ci.chkSelect)
            {
              boolTemp1 = false;
              break;
            }
          }
        }
        else
        {
          boolTemp1 = true;
        }
        if (boolTemp1)
        {
          UMessageBox.Show(strDicTip, strTips, MessageBoxButton.OK);
          return;
        }
        CaseInfo selectcaseInfo = null;
        foreach (CaseInfo ci in lstCaseInfo)
        {
          if (ci.chkSelect)
          {
            selectcaseInfo = ci;
            break;
          }
        }
        if (selectcaseInfo == null)
        {
          return;
        }
        //历史记录打印
        List<OBXShow> tempObxs = new List<OBXShow>();
        // The full result list is kept in tempObxs while the case temporarily holds only the
        // results checked through choSelect, so the preview shows just those.
        tempObxs = selectcaseInfo.obxs;
        List<OBXShow> tempObxs2 = new List<OBXShow>();
        foreach (OBXShow obx in selectcaseInfo.obxs)
        {
          if (obx.choSelect)
          {
            tempObxs2.Add(obx);
          }
        }
        selectcaseInfo.swatchtype = selectcaseInfo.swatchtype.Trim();
        selectcaseInfo.obxs = tempObxs2;
        PrintPreviewWindow printWindow = new PrintPreviewWindow(selectcaseInfo, new OrderDocumentRenderer());
        printWindow.Owner = this;
        printWindow.ShowInTaskbar = false;
        printWindow.ShowDialog();
        // The full list is restored once the modal preview closes, so the grid still shows all
        // results.
        selectcaseInfo.obxs = tempObxs;
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.BtnPrintPreview_Click() Exception：", exp);
      }
    }

    /// <summary>
    /// 打印委托
    /// </summary>
    /// <param name="pdlg"></param>
    /// <param name="paginator"></param>
    private delegate void DoPrintMethod(System.Windows.Controls.PrintDialog pdlg, System.Windows.Documents.DocumentPaginator paginator);
    /// <summary>
    /// Called through the Dispatcher at ApplicationIdle priority, so it runs after pending
    /// higher-priority UI work.
    /// </summary>
    private void DoPrint(System.Windows.Controls.PrintDialog pdlg, System.Windows.Documents.DocumentPaginator paginator)
    {
      try
      {
        pdlg.PrintDocument(paginator, "Order Document");
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.DoPrint() Exception：", exp);
      }
    }

    /// <summary>
    /// 打印完成后重置按钮状态，方便多次打印
    /// </summary>
    private delegate void EnableButtonMethod();
    /// <summary>
    /// Runs on the UI thread, invoked through BeginInvoke from the timer callback.
    /// </summary>
    private void EnableButton()
    {
      btnPrintDirect.IsEnabled = true;
    }

    /// <summary>
    /// 直接打印
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnPrintDirect_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        List<CaseInfo> lstCaseInfo = this.dataRecords.ItemsSource as List<CaseInfo>;
        bool boolTemp1 = true;
        string strTips = (string)this.FindResource("NO Report Selected");
        string strDicTip = (string)this.FindResource("Tip");
        if (lstCaseInfo == null)
        {
          UMessageBox.Show(strDicTip, strTips, MessageBoxButton.OK);
          return;
        }
        if (lstCaseInfo.Count > 0)
        {
          foreach (CaseInfo ci in lstCaseInfo)
          {
            if (ci.chkSelect)
            {
              boolTemp1 = false;
              break;
            }
          }
        }
        else
        {
          boolTemp1 = true;
        }
        if (boolTemp1)
        {
          UMessageBox.Show(strDicTip, strTips, MessageBoxButton.OK);
          return;
        }
        // Paper type, tip style and clinical display are read once and applied to every checked
        // case.
        ResultPrintPaperType ResultPrintPaperType = m_db.GetReportPapreTypeSelect();
        ResultShowType ResultShowType = m_db.GetRptItemTipsTypeSelect();
        ResulttClinicalShowType ResultClinicalShowType = m_db.GetReportClinicalShowTypeSelect();
        // Unlike the preview, every checked case is printed.
        foreach (CaseInfo ci in lstCaseInfo)
        {
          if (ci.chkSelect)
          {
            btnPrintDirect.IsEnabled = false;
            System.Windows.Controls.PrintDialog pdlg = new System.Windows.Controls.PrintDialog();
            //调用打印方法首先,获得当前语言,确定使用的文件.之前只传入了人物信息
            PrintPreviewWindow.m_PrtLanguage = Language;
            // These static fields configure the rendering done by PrintPreviewWindow and are set
            // before LoadDocumentAndRender is called.
            PrintPreviewWindow.PrtPapeType = ResultPrintPaperType;
            PrintPreviewWindow.PrtResultShowType = ResultShowType;
            PrintPreviewWindow.PrtResultClinicalShowType = ResultClinicalShowType;
            //历史记录打印
            List<OBXShow> tempObxs = new List<OBXShow>();
            tempObxs = ci.obxs;
            List<OBXShow> tempObxs2 = new List<OBXShow>();
            foreach (OBXShow obx in ci.obxs)
            {
              if (obx.choSelect)
              {
                tempObxs2.Add(obx);
              }
            }
            ci.swatchtype = ci.swatchtype.Trim();
            ci.obxs = tempObxs2;
            // The document is built while ci.obxs holds only the checked results; the full list is
            // put back a few lines below.
            FlowDocument doc = PrintPreviewWindow.LoadDocumentAndRender(ci, new OrderDocumentRenderer(), PrintPreviewWindow.PrtResultShowType, 
                PrintPreviewWindow.m_PrtLanguage);
            // Printing is queued rather than run here, so the loop finishes for all cases before
            // the first document is sent.
            this.Dispatcher.BeginInvoke(new DoPrintMethod(DoPrint), System.Windows.Threading.DispatcherPriority.ApplicationIdle,
              pdlg, ((IDocumentPaginatorSource)doc).DocumentPaginator);
            // Each checked case creates a new three-second one-shot timer; the Infinite period
            // means it does not repeat, and it re-enables the button.
            m_timerToEnableButton = new System.Threading.Timer(TestTimerCallback, null, 3000, System.Threading.Timeout.Infinite);
            ci.obxs = tempObxs;
          }
        }
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.btnPrintDirect_Click() Exception：", exp);
      }
    }

    /// <summary>
    /// 打印超时后查询信号是否为真
    /// </summary>
    /// <param name="state"></param>
    public void TestTimerCallback(object state)
    {
      try
      {
        // Runs on a thread-pool thread, so the button change is marshalled to the UI thread with
        // BeginInvoke.
        m_timerToEnableButton.Dispose();
        this.Dispatcher.BeginInvoke(new EnableButtonMethod(EnableButton));
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.TestTimerCallback() Exception：", exp);
      }
    }

    /// <summary>
    /// 全部选中或取消选中chk
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void chkSelectAll_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        CheckBox chk = (CheckBox)sender;
        List<CaseInfo> lstCaseInfo = this.dataRecords.ItemsSource as List<CaseInfo>;
        foreach (CaseInfo ci in lstCaseInfo)
        {
          // Sets chkSelect on every row to the checkbox state; ShowLogPage unchecks the checkbox
          // whenever the list is reloaded.
          ci.chkSelect = chk.IsChecked.Value;
        }
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.chkSelectAll_Click() Exception：", exp);
      }
    }

    /// <summary>
    /// 改变年龄单位
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void AgeUint_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      try
      {
        CaseInfo selected_ci;
        // Only the displayed age and AgeUnit change. AgeDays stays as stored, so switching units
        // back and forth loses nothing.
        if ((selected_ci = this.dataRecords.SelectedItem as CaseInfo) != null)
        {
          if (AgeUint.SelectedIndex == 0)
          {
            selected_ci.AgeUnit = (string)this.TryFindResource("DicYear");
            // Uses the same 360- and 30-day rules as GetCaseInfos, so 800 days shows as 2 years,
            // 26 months or 800 days.
            AgeTextBox.Text = (selected_ci.AgeDays / 360).ToString("f0");
          }
          else if (AgeUint.SelectedIndex == 1)
          {
            selected_ci.AgeUnit = (string)this.TryFindResource("DicMonth");
            AgeTextBox.Text = ((short)selected_ci.AgeDays / 30).ToString("f0");
          }
          else if(AgeUint.SelectedIndex == 2)
          {
            selected_ci.AgeUnit = (string)this.TryFindResource("DicDay");
            AgeTextBox.Text = selected_ci.AgeDays.ToString("f0");
          }
        }
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.AgeUint_SelectionChanged() Exception：", exp);
      }
    }

    /// <summary>
    /// 普通bw测试不需支持
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Window_ContentRendered(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// 更新同步进度条
    /// </summary>
    /// <param name="obStartEndDateTime"></param>
    private void ThreadMethod(object obStartEndDateTime)
    {
      // Runs on its own thread. It reads the remote results for the period, drops those already
      // present locally, and builds INSERT statements for the rest and their items. It hands all
      // of them to m_db in one batch and reports progress at 0%, 5%, then proportionally up to
      // 95%, and finally 100%. UI changes go through BeginInvoke, and SyncDataIng is cleared on
      // both success and failure.
      try
      {
        string strSyncWait = (string)this.TryFindResource("DicSyncWait");
        Progress1.ProgressValue = 0;
        this.Dispatcher.BeginInvoke(new Action(() =>
        {
          SyncWait.Content = strSyncWait + "0%";
        }));
        // The flag is set here on the sync thread, not by the caller.
        SyncDataIng = true;
        StartEndDateTime tempSDT = (StartEndDateTime)obStartEndDateTime;
        string strStartDate = tempSDT.StartDateTime.ToString("yyyyMMddHHmmss");
        // One day is added to the end date, so records from the whole end day fall inside the
        // window.
        string strEndDate = tempSDT.EndDateTime.AddDays(1).ToString("yyyyMMddHHmmss");
        string deviceID = tempSDT.DeviceID;
        int iCount = 0;

        List<PanelChkResult_DZ> tempDzList = _panelChkResultDal.FindAllPanelChkResult_DZ(strStartDate, strEndDate, deviceID)
          .OrderBy(a => a.CheckDateTime).ToList();
        List<Checkresult> LocalDzList = m_db.GetCheckresults(strStartDate, strEndDate, deviceID);
        // Iterating over a copy allows Remove on tempDzList. A record is dropped when a local row
        // has the same check time and machine ID.
        foreach (var temp in tempDzList.ToList())
        {
          for (int a = 0; a < LocalDzList.Count; a++)
          {
            if (temp.CheckDateTime == LocalDzList[a].strChkTIme && temp.MachineId == LocalDzList[a].strDeviceID)
            {
              tempDzList.Remove(temp);
            }
          }
        }
        this.Progress1.ProgressValue = 5;
        this.Dispatcher.BeginInvoke(new Action(() =>
        {
          SyncWait.Content = strSyncWait + "5%";
        }));
        List<string> allinfo = new List<string>();
        // With no new records TotalCount is 1, which avoids dividing by zero, and the loop does
        // nothing.
        int TotalCount = tempDzList.Count > 0 ? tempDzList.Count : 1;
        foreach (var dz in tempDzList)//所选时间段内的所有检验数据
        {
          iCount = iCount + 1;
          // Progress runs from 5 to 95 across the records: after 2 of 4 it is 5 + 0.5 × 90 = 50.
          this.Progress1.ProgressValue = 5 + (int)((double)iCount / TotalCount * 90);
          this.Dispatcher.BeginInvoke(new Action(() =>
          {
            SyncWait.Content = strSyncWait + (5 + (int)((double)iCount / TotalCount * 90)).ToString() + "%";
          }));
          // Text fields are escaped with DBAccess.SQLEscape, and the other values are inserted as
          // received. SubmitterTime is the time of the sync, not of the check.
          string str = "insert into t_CheckResult(" +
            "CheckDateTime,VersionSoft,DescID,Species,Name,MasterName,Sex,Age,SampleType,Hardware1Version,Hardware2Version," +
            "MachineId,Submitter,SubmitterTime,Operator,Reviewer,Diagnosis,Remark,Errcode,PanelId,panellot,PanelIndex" +
            ") values(" +
            "'" + dz.CheckDateTime + "','" + dz.VersionSoft + "','" + dz.DescID + "','" + dz.Species + "','" + DBAccess.SQLEscape(dz.Name) + "','" + DBAccess.SQLEscape(dz.MasterName) + "','" + dz.Sex + "','" + dz.Age + "'," +
            "'" + dz.SampleType + "','" + dz.hardware1version + "','" + dz.hardware2version + "','" + dz.MachineId + "'," +
            "'" + DBAccess.SQLEscape(dz.Submitter) + "','" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + "','" + DBAccess.SQLEscape(dz.Operator) + "','" + DBAccess.SQLEscape(dz.Reviewer) + "','" + DBAccess.SQLEscape(dz.Diagnosis) + "','" + DBAccess.SQLEscape(dz.Remark) + "'," +
            "'" + dz.Errcode + "','" + dz.PanelId + "','" + dz.panellot + "','" + dz.PanelIndex + "'" +
            ");";
          allinfo.Add(str);
          // Items are fetched for each record by check time and machine ID and combined into one
          // multi-row INSERT.
          List<Testresults_DZ> tempDzList2 = _panelChkResultDal.FindPanelChkItem_DZ_Sync(dz.CheckDateTime.ToString(), dz.MachineId);
          string strValue = string.Empty;
          string str2 = "insert into t_CheckItems(Resultid,TName,Result,Unit,Srllimit,TResult,TResultVal,Datetime,LLimit,ULimit,UnitType,OrderID,MachineID) values";
          foreach (var testRes in tempDzList2)
          {
            strValue += "('" + testRes.Resultid.ToString() + "','" + testRes.tname + "','" + testRes.result + "','" + testRes.unit + "','" + testRes.srllimit +
              "','" + testRes.tresult + "','" + testRes.tresultVal + "','" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + "','" + testRes.llimit +
              "','" + testRes.ulimit + "'," + testRes.UnitType + "," +
              testRes.orderid + ",'" + testRes.MachineID + "')" + ",";
          }
          // The trailing comma is trimmed. A record without items would produce a statement with
          // no values, so the statement is queued only when items exist.
          str2 = (str2 + strValue).TrimEnd(',') + ";";
          if (tempDzList2.Count > 0)
          {
            allinfo.Add(str2);
          }
        }
        // The remote connection is closed before the local batch insert runs.
        _panelChkResultDal.CloseMySqlConn_Sync();
        // All statements go to InsertCheckItemResult_DZ together after the loop, so nothing is
        // written locally until every record has been read.
        m_db.InsertCheckItemResult_DZ(allinfo);
        Progress1.ProgressValue = 100;
        this.Dispatcher.BeginInvoke(new Action(() =>
        {
          SyncWait.Content = strSyncWait + "100%";
        }));
        this.Dispatcher.BeginInvoke(new Action(() =>
        {
          SyncWait.Visibility = Visibility.Hidden;//关闭进度百分比
          ProgressBar1.Visibility = Visibility.Hidden;//关闭进度条
          Progress1.ProgressValue = 0;
        }));
        // The flag is cleared before the final reload, so the buttons work again while the grid
        // refreshes.
        SyncDataIng = false;
        string currentTimeStrFrom = tempSDT.StartDateTime.ToString("yyyyMMddHHmmss");
        string currentTimeStrTo = tempSDT.EndDateTime.AddDays(1).ToString("yyyyMMddHHmmss");
        // The synced period is loaded and shown in the grid through ShowLogPage.
        List<RecordAllInfo> Rec = m_db.FindRecord(currentTimeStrFrom, currentTimeStrTo, null);
        ShowLogPage(Rec, null);
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.ThreadMethod() Exception：", exp);
        //同步失败也结束同步状态并关闭进度条
        SyncDataIng = false;
        // On failure the flag and the progress display are reset in the same way, but no records
        // are reloaded.
        this.Dispatcher.BeginInvoke(new Action(() =>
        {
          SyncWait.Visibility = Visibility.Hidden;
          ProgressBar1.Visibility = Visibility.Hidden;
          Progress1.ProgressValue = 0;
        }));
      }
    }

    /// <summary>
    /// 关掉窗口结束进程
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Window_Closed(object sender, EventArgs e)
    {
      try
      {
        // Disconnects both brokers first, then stops the worker once it has finished the messages
        // already queued.
        mqttDisonnectToServer();
        DisposeWorker();
        // Killing the process after cleanup ends every remaining thread, including the reconnect
        // timers and any running sync.
        System.Diagnostics.Process.GetCurrentProcess().Kill();
      }
      catch (Exception exp)
      {
        Logger.WriteError("WinMain.Window_Closed() Exception：", exp);
      }
    }

    private void MetroWindow_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      double mainWindowheight = e.NewSize.Height;
      // Below 768 pixels the height scales as 566/744 of the window height minus 70, so 700 gives
      // 700 × 0.7608 − 70 ≈ 462.6; at 768 or more it is fixed at 566.
      double mul = 566.0 / 744.0;
      if (mainWindowheight >= 768)
      {
        scrollview.Height = 566;
      }
      else
      {
        scrollview.Height = mul * mainWindowheight - 70;
      }
    }
  }
}
