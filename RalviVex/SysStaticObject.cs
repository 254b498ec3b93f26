/*
 * Holds process-wide settings in static properties and builds windows by full type name through
 * reflection on MainViewAssembly, which must be assigned before CreateWindow is called.
 */
using System;
using System.Reflection;
using System.Windows;
using LogHelper;

namespace RalviVex
{
    public static class SysStaticObject
    {

        /// <summary>
        /// 初始加载的程序集
        /// </summary>
        public static Assembly MainViewAssembly { get; set; }

        /// <summary>
        /// 设备类型
        /// </summary>
        public static string UseDevId { get; set; }

        /// <summary>
        /// 申明一个语言环境
        /// </summary>
        public static string Language { set; get; }

        /// <summary>
        /// 通过反射创建窗体
        /// </summary>
        /// <param name="fullName">窗体的全路径名称，如：MyApplication.ReportView.UC_Report</param>
        /// <param name="strUseDevID">唯一性识别ID</param>
        /// <returns></returns>
        public static Window CreateWindow(string fullName,string strUseDevID)
        {
            try
            {
                // UseDevId is set before construction, so the value is already in place while the
                // window's constructor runs.
                UseDevId = strUseDevID;
                // An unknown name or null assembly throws and is caught below; a non-Window type
                // yields null.
                return Activator.CreateInstance(MainViewAssembly.GetType(fullName)) as Window;
            }
            catch (Exception ex)
            {
                Logger.WriteError("SysStaticObject.CreateWindow() Error:", ex);
            }

            // Callers get null on any failure and must check for it.
            return null;

        }


    }
}
