/*
 * Reads and writes INI files through the Windows private-profile functions of kernel32, using one
 * file path fixed at construction. A read of a missing key writes the given default into the file
 * and returns it, so the file fills with defaults as keys are first asked for. Failures are logged
 * and turned into default or empty results.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace VAnalysisMangement
{
    /// <summary>
    /// INI文件读写类。
    /// </summary>
    public class IniFile
    {
        //读ini文件方法
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(String Section, String Key, String Def, StringBuilder ReturnedString, int nSize, String FilePath);

        //写ini文件方法
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string Section, string Key, string Val, string FilePath);
        //读ini文件int方法
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileInt(string Section, string Key, int Def, string FilePath);

        [DllImport("kernel32")]
        private static extern int WritePrivateProfileStruct
        (string Section, string Key, IntPtr lpStruct, uint uSize, string FilePath);

        /// <summary>
        /// Target file, set once by the constructor.
        /// </summary>
        private string path;
        /// <summary>
        /// INI文件类构造。
        /// </summary>
        /// <param name="iniPath">Ini文件位置。</param>
        public IniFile(string iniPath = null)
        {
            try
            {
                // No argument gives config.ini in the current directory, and a path containing ':'
                // is taken as absolute. Anything else is appended to the current directory, e.g.
                // "cfg\a.ini" becomes the current directory plus "\cfg\a.ini". The current
                // directory is read once here, so a later change of it does not move the file.
                if (iniPath == null)
                {
                    path = System.Environment.CurrentDirectory + "\\config.ini";
                    return;
                }
                if (iniPath.Contains(':'))
                {
                    path = iniPath;
                    return;
                }
                //以指定路径创建
                path = Environment.CurrentDirectory + "\\" + iniPath;
            }
            catch (Exception err)
            {
                LogHelper.Logger.WriteError("IniFile.IniFile() Exception：", err);
            }
        }
        /// <summary>
        /// 读INI文件int类型
        /// </summary>
        /// <param name="Section">Ini文件中的段落。</param>
        /// <param name="Key">Ini文件中的键。</param>
        /// <param name="Def">默认值。</param>
        /// <returns>读取结果。</returns>
        public int GetInt(string Section, string Key, int Def = 0)
        {
            try
            {
                StringBuilder temp = new StringBuilder(256);
                // The call returns the count of characters copied. 0 means the key is missing or
                // holds an empty value, and both cases write Def into the file. Values longer than
                // the 255 characters the buffer can take come back cut short.
                int i = GetPrivateProfileString(Section, Key, "", temp, temp.Capacity, path);
                if (i == 0)
                {
                    WritePrivateProfileString(Section, Key, Def.ToString(), path);
                    return Def;
                }
                else
                {
                    int result = Def;
                    // A non-numeric value such as "abc" returns Def.
                    return int.TryParse(temp.ToString(), out result) ? result : Def;
                }
            }
            catch (Exception err)
            {

                LogHelper.Logger.WriteError("IniFile.GetInt() Exception：", err);
                return Def;
            }
        }
        /// <summary>
        /// 写INI文件int类型
        /// </summary>
        /// <param name="Section">Ini文件中的段落。</param>
        /// <param name="Key">Ini文件中的键。</param>
        /// <param name="Val">写入值。</param>
        public void SetInt(string Section, string Key, int Val)
        {
            try
            {
                // Writes to the file at once; the section and key are created when missing.
                WritePrivateProfileString(Section, Key, Val.ToString(), path);
            }
            catch (Exception err)
            {
                LogHelper.Logger.WriteError("IniFile.SetInt() Exception：", err);
            }
        }

        /// <summary>
        /// 读INI文件string类型
        /// </summary>
        /// <param name="Section">Ini文件中的段落。</param>
        /// <param name="Key">Ini文件中的键。</param>
        /// <param name="Def">默认值。</param>
        /// <returns>读取结果。</returns>
        public string GetString(string Section, string Key, string Def = "")
        {
            try
            {
                StringBuilder temp = new StringBuilder(256);
                int i = GetPrivateProfileString(Section, Key, "", temp, temp.Capacity, path);
                if (i == 0)
                {
                    // A null Def here would delete the key rather than write it.
                    WritePrivateProfileString(Section, Key, Def, path);
                    return Def;
                }
                else
                {
                    return temp.ToString();
                }
            }
            catch (Exception err)
            {
                // On failure this returns empty, not Def.
                LogHelper.Logger.WriteError("IniFile.GetString() Exception：", err);
                return string.Empty;
            }
            
        }

        /// <summary>
        /// 写INI文件string类型
        /// </summary>
        /// <param name="Section">Ini文件中的段落。</param>
        /// <param name="Key">Ini文件中的键。</param>
        /// <param name="Val">写入值。</param>
        public void SetString(string Section, string Key, string Val)
        {
            try
            {
                // A null Val deletes the key instead of writing it.
                WritePrivateProfileString(Section, Key, Val, path);
            }
            catch (Exception err)
            {
                LogHelper.Logger.WriteError("IniFile.SetString() Exception：", err);
            }
            
        }
        /// <summary>
        /// 移除Ini文件的一个段落。
        /// </summary>
        /// <param name="Section">被移除的段落名称。</param>
        public void RemoveSection(string Section)
        {
            try
            {
                // A null key removes the whole section with its keys.
                IniFile.WritePrivateProfileString(Section, null, null, this.path);
            }
            catch (Exception err)
            {
                LogHelper.Logger.WriteError("IniFile.RemoveSection() Exception：", err);
            }
        }
    }
}
