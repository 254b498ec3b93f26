/*
 * Sets up log4net and three process-wide exception handlers at startup, then applies a fixed
 * series of database patches through DBAccess. Each patch is run at most once successfully,
 * tracked in an XML file whose DBPatch root holds one child per patch with the text "true" once
 * DBAccess reported success. A missing entry or one reading "false" makes the patch run again on
 * the next start. The restart flag is set only by the AppDomain handler and read in OnExit, which
 * starts a new instance after an abnormal exit.
 */
using LogHelper;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.IO;
using System.Xml.Linq;

using RalviVex;

namespace VAnalysisMangement
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 重启应用程序标志,如果异常关闭该值置True,正常关闭为False;
        /// </summary>
        private bool m_bRestartFlag;
        private const string UserDataFile = @"MainApplication/Database/test.xlsx";
        /// <summary>
        /// 数据库补丁文件路径
        /// </summary>
        private readonly string STR_DBPATCH_FILE_PATH = @"Database\db_patch.xml";
        /// <summary>
        /// 文件结点名称
        /// </summary>
        private readonly string STR_ROOT_ITEM_NAME = "DBPatch";

        /// <summary>
        /// 重写Application.OnStartup()方法.
        /// </summary>
        /// <param name="e">包含事件数据的 StartupEventArgs.</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            //加载程序目录下的日志配置
            log4net.Config.XmlConfigurator.Configure(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));
            // Base startup runs before the handlers are attached and before the patches, so any
            // exception thrown inside it is not seen by these handlers.
            base.OnStartup(e);
            m_bRestartFlag = false;
            // Three sources are covered: UI-thread exceptions (Dispatcher), faulted tasks nobody
            // awaited (TaskScheduler), and exceptions on any other thread (AppDomain).
            this.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += new EventHandler<UnobservedTaskExceptionEventArgs>(TaskScheduler_UnobservedTaskException);
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            //初始化主程序集
            SysStaticObject.MainViewAssembly = GetType().Assembly;

            #region 更新数据库
            // Patches run synchronously on the UI thread in this order before startup finishes.
            // Each one catches and logs its own errors, so a failing patch does not stop the later
            // ones.
            UpdateSoftData_1_4_18();
            UpdateSoftData_1_4_24();
            UpdateSoftData_1_4_36_1();
            UpdateSoftData_1_4_38_1();
            UpdateSoftData_1_4_39_1();
            UpdateSoftData_1_4_40_1();
            #endregion
        }

        /// <summary>
        /// 重写Application.OnExit()方法.
        /// </summary>
        /// <param name="e">包含事件数据的 ExitEventArgs.</param>
        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);

            // Only CurrentDomain_UnhandledException sets this flag; dispatcher and task exceptions
            // are marked handled and never trigger a restart.
            if (m_bRestartFlag)
            {
                // Version 6.1 and below (Windows 7 and earlier) takes the Process.Start branch;
                // 6.2 or 10.0 takes Application.Restart. For example, Major 6 with Minor 1 starts
                // the executable directly.
                if (Environment.OSVersion.Version.Major < 6 || (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor <= 1))
                {
                    // The executing assembly's path with ".dll" swapped for ".exe"; if the path
                    // contains no ".dll", Replace returns it unchanged.
                    System.Diagnostics.Process.Start(System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll",".exe"));
                }
                else
                {
                    System.Windows.Forms.Application.Restart();
                }
            }
        }
        /// <summary>
        /// 处理应用程序域捕获到的全局异常
        /// </summary>
        /// <param name="sender">应用程序域</param>
        /// <param name="e">异常信息对象</param>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            
            // When IsTerminating is false the process keeps running, and OnExit restarts it after
            // it later exits. A terminating process never reaches OnExit, so it is started again
            // here.
            this.m_bRestartFlag = true;
            String Message = "App.CurrentDomain_UnhandledException Occurred:\n";

            if (e.IsTerminating)
            {
                Message += "The program has a fatal error and will terminate!\n";
                // A terminating process never reaches OnExit, so the replacement instance is
                // launched here, before the message is even logged.
                System.Diagnostics.Process.Start(System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll",".exe"));
            }
            Message += "Catch unhandled exceptions: ";
            // ExceptionObject is typed object; a non-Exception value is appended through its
            // string form.
            if (e.ExceptionObject is Exception exception)
            {
                Message += exception.Message;
            }
            else
            {
                Message += e.ExceptionObject;
            }
            // Only the composed text is passed; the exception object itself goes to the logger as
            // null.
            Logger.WriteError(Message, null);//记录日志
        }
        /// <summary>
        /// 处理异步线程捕获到的全局异常
        /// </summary>
        /// <param name="sender">异步对象</param>
        /// <param name="e">异常信息对象</param>
        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Logger.WriteError("App.TaskScheduler_UnobservedTaskException Occurred , The Exception is: ",e.Exception);
            // Marking it observed stops the runtime's unobserved-task-exception escalation from
            // applying to this failure.
            e.SetObserved();
        }
        /// <summary>
        /// 处理应用程序对象捕获到的全局异常
        /// </summary>
        /// <param name="sender">程序对象</param>
        /// <param name="e">异常信息对象</param>
        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.WriteError("App.App_DispatcherUnhandledException Occurred, The exception is :", e.Exception);
            // Setting Handled keeps the dispatcher loop and the application running after the
            // error is logged.
            e.Handled = true;
        }

        /// <summary>
        /// 更新1.4.18数据库
        /// </summary>
        private void UpdateSoftData_1_4_18()
        {
            try
            {
                // On first run this writes an empty DBPatch root, so the lookup below finds no
                // entry and the patch executes.
                if (!File.Exists(STR_DBPATCH_FILE_PATH))
                {
                    CreateDbPatchXMLFile();
                }
                string str = GetElementValue(STR_DBPATCH_FILE_PATH, "Patch1.4.18");
                // Empty means no entry or an unreadable file. An entry with empty text also lands
                // here; CreateChildItem then adds a second element with the same name, and because
                // GetElementValue returns the last match, the next start reads "true".
                if (str == string.Empty)
                {
                    // If DBAccess returns false, nothing is recorded, so the patch is attempted
                    // again on every start until it succeeds.
                    if (DBAccess.UpdateSoftData_1_4_18())
                    {
                        CreateChildItem("Patch1.4.18", "true");
                    }
                }
                else if (str.Equals("false"))
                {
                    if (DBAccess.UpdateSoftData_1_4_18())
                    {
                        UpdateItemValue("/DBPatch/Patch1.4.18", "true");
                    }    
                }
                return;
            }
            catch (Exception ex)
            {
                Logger.WriteError("App.UpdateSoftData_1_4_18() Exception：", ex);
            }
        }

        /// <summary>
        /// 更新1.4.24数据库
        /// </summary>
        private void UpdateSoftData_1_4_24()
        {
            try
            {
                if (!File.Exists(STR_DBPATCH_FILE_PATH))
                {
                    CreateDbPatchXMLFile();
                }
                string str = GetElementValue(STR_DBPATCH_FILE_PATH, "Patch1.4.24");
                if (str == string.Empty)
                {
                    if (DBAccess.UpdateSoftData_1_4_24())
                    {
                        CreateChildItem("Patch1.4.24", "true");
                    }
                }
                else if (str.Equals("false"))
                {
                    if (DBAccess.UpdateSoftData_1_4_24())
                    {
                        UpdateItemValue("/DBPatch/Patch1.4.24", "true");
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                Logger.WriteError("App.UpdateSoftData_1_4_24() Exception：", ex);
            }
        }

        /// <summary>
        /// 更新1.4.36_1数据库
        /// </summary>
        private void UpdateSoftData_1_4_36_1()
        {
            try
            {
                if (!File.Exists(STR_DBPATCH_FILE_PATH))
                {
                    CreateDbPatchXMLFile();
                }
                string str = GetElementValue(STR_DBPATCH_FILE_PATH, "Patch1.4.36_1");
                if (str == string.Empty)
                {
                    if (DBAccess.UpdateSoftData_1_4_36_1())
                    {
                        CreateChildItem("Patch1.4.36_1", "true");
                    }
                }
                else if (str.Equals("false"))
                {
                    if (DBAccess.UpdateSoftData_1_4_36_1())
                    {
                        UpdateItemValue("/DBPatch/Patch1.4.36_1", "true");
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                Logger.WriteError("App.UpdateSoftData_1_4_36_1() Exception：", ex);
            }
        }

        /// <summary>
        /// 更新1.4.38_1数据库
        /// </summary>
        private void UpdateSoftData_1_4_38_1()
        {
            try
            {
                if (!File.Exists(STR_DBPATCH_FILE_PATH))
                {
                    CreateDbPatchXMLFile();
                }
                string str = GetElementValue(STR_DBPATCH_FILE_PATH, "Patch1.4.38_1");
                if (str == string.Empty)
                {
                    // Short-circuit: UpdateSoftData_1_4_38_3 runs only after
                    // UpdateSoftData_1_4_38_1 returns true, and the entry is recorded only when
                    // both succeed.
                    if (DBAccess.UpdateSoftData_1_4_38_1() && DBAccess.UpdateSoftData_1_4_38_3())
                    {
                        CreateChildItem("Patch1.4.38_1", "true");
                    }
                }
                else if (str.Equals("false"))
                {                    
                    if (DBAccess.UpdateSoftData_1_4_38_1() && DBAccess.UpdateSoftData_1_4_38_3())
                    {
                        UpdateItemValue("/DBPatch/Patch1.4.38_1", "true");
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                Logger.WriteError("App.UpdateSoftData_1_4_38_1() Exception：", ex);
            }
        }

        /// <summary>
        /// 产生数据库补丁文件Xml
        /// </summary>
        private void CreateDbPatchXMLFile()
        {
            try
            {
                // The root name must stay "DBPatch" because UpdateItemValue addresses entries by
                // the absolute XPath "/DBPatch/<name>".
                XDocument Root = new XDocument(new XElement(STR_ROOT_ITEM_NAME));
                Root.Save(STR_DBPATCH_FILE_PATH);
                return;
            }
            catch (Exception ex)
            {
                Logger.WriteError("App.CreateDbPatchXMLFile() Exception：", ex);
            }
        }

        /// <summary>
        /// 创建子结点
        /// </summary>
        private void CreateChildItem(string strItemName, string strItemValue)
        {
            try
            {
                XDocument xDoc = XDocument.Load(STR_DBPATCH_FILE_PATH);
                // Appends without checking for an existing element of the same name.
                xDoc.Root.Add(new XElement(strItemName, strItemValue));
                xDoc.Save(STR_DBPATCH_FILE_PATH);
                return;
            }
            catch (Exception ex)
            {
                Logger.WriteError("App.CreateDbPatchXMLFile() Exception：", ex);
            }
        }

        /// <summary>
        /// Returns the text of the last element with this name anywhere in the document, or
        /// string.Empty when none exists or the file cannot be loaded (the error is then logged).
        /// </summary>
        private string GetElementValue(string strFilePath, string strItemName)
        {
            string strValue = string.Empty;
            try
            {
                XDocument xDoc = XDocument.Load(strFilePath);
                IEnumerable<XElement> items = xDoc.Descendants(strItemName);
                foreach (XElement item in items)
                {
                    // Each match overwrites the previous one, so with duplicates the last in
                    // document order wins.
                    strValue = item.Value;
                }
                return strValue;
            }
            catch (Exception ex)
            {
                Logger.WriteError("App.CreateDbPatchXMLFile() Exception：", ex);
            }
            return strValue;
        }

        /// <summary>
        /// Loads with XmlDocument to use an XPath lookup; when the path matches no node, the file
        /// is left unwritten and no error is raised.
        /// </summary>
        private void UpdateItemValue(string strNodeName, string strItemValue)
        {
            try
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.Load(STR_DBPATCH_FILE_PATH);
                System.Xml.XmlNode node = doc.SelectSingleNode(strNodeName);//获取指定路径的节点
                if (node != null)
                {
                    node.InnerText = strItemValue;
                    doc.Save(STR_DBPATCH_FILE_PATH);
                }
            }
            catch (Exception ex)
            {

                Logger.WriteError("App.UpdateItemValue() Exception：", ex);
            }
        }


        /// <summary>
        /// 更新1.4.39_1数据库
        /// </summary>
        private void UpdateSoftData_1_4_39_1()
        {
            try
            {
                if (!File.Exists(STR_DBPATCH_FILE_PATH))
                {
                    CreateDbPatchXMLFile();
                }
                string str = GetElementValue(STR_DBPATCH_FILE_PATH, "Patch1.4.39_1");
                if (str == string.Empty)
                {
                    if (DBAccess.UpdateSoftData_1_4_39_1())
                    {
                        CreateChildItem("Patch1.4.39_1", "true");
                    }
                }
                else if (str.Equals("false"))
                {
                    if (DBAccess.UpdateSoftData_1_4_39_1())
                    {
                        UpdateItemValue("/DBPatch/Patch1.4.39_1", "true");
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                Logger.WriteError("App.UpdateSoftData_1_4_39_1() Exception：", ex);
            }
        }

        /// <summary>
        /// 更新1.4.40_1数据库
        /// </summary>
        private void UpdateSoftData_1_4_40_1()
        {
            try
            {
                if (!File.Exists(STR_DBPATCH_FILE_PATH))
                {
                    CreateDbPatchXMLFile();
                }
                string str = GetElementValue(STR_DBPATCH_FILE_PATH, "Patch1.4.40_1");
                if (str == string.Empty)
                {
                    // This patch entry is satisfied by DBAccess.UpdateSoftData_1_4_38_3 alone, the
                    // same call that also runs inside the 1.4.38_1 patch.
                    if (DBAccess.UpdateSoftData_1_4_38_3())
                    {
                        CreateChildItem("Patch1.4.40_1", "true");
                    }
                }
                else if (str.Equals("false"))
                {
                    if (DBAccess.UpdateSoftData_1_4_38_3())
                    {
                        UpdateItemValue("/DBPatch/Patch1.4.40_1", "true");
                    }
                }
                // Runs on every start whatever the patch state, using the application base
                // directory. If the delete throws, the catch below logs it.
                File.Delete(AppDomain.CurrentDomain.BaseDirectory + "Database\\Temp.db");
                return;
            }
            catch (Exception ex)
            {
                Logger.WriteError("App.UpdateSoftData_1_4_40_1() Exception：", ex);
            }
        }
    }
}
