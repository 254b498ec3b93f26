using System;

namespace MediInfoSysModels
{
    /// <summary>
    /// Holds one test value. Unlike Testresults_DZ, the times are DateTime and orderid is an int,
    /// so code moving data between the two classes must convert them. Result and limits are
    /// strings, so any range check has to parse them first.
    /// </summary>
    public class Testresults
    {
        /// <summary>
        /// 检测时间
        /// </summary>
        public DateTime chkdatetime { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string tname { get; set; }

        /// <summary>
        /// 中文名称
        /// </summary>
        public string chinesename { get; set; }

        /// <summary>
        /// 结果
        /// </summary>
        public string result { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public string unit { get; set; }

        /// <summary>
        /// 阈值
        /// </summary>
        public string srllimit { get; set; }

        /// <summary>
        /// 检类型结果
        /// </summary>
        public string tresult { get; set; }

        /// <summary>
        /// 检类型结果
        /// </summary>
        public string tresultVal { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        public DateTime datetime { get; set; }

        /// <summary>
        /// 参考值下限
        /// </summary>
        public string llimit { get; set; }

        /// <summary>
        /// 参考值上限
        /// </summary>
        public string ulimit { get; set; }

        /// <summary>
        /// 单位类型；
        ///1:
        ///    参考值类型为数字，默认范围>=0，如果参考范围有负数需要做数值列表ValuesList。
        ///    结果类型为数字，但是不以数字开头的结果（如“<1”）,在OutputRelMessage模块中直接输出。
        ///    要有参考范围Range标签，Low是参考值下限，high是参考值上限。
        ///2:
        ///    上面的描述范围是从0~无穷大，而描述列表类型是指从负无穷大到整数
        ///    即 “0~2147483647” 相当于“<=2147483647”
        ///3:
        ///    数字但是包含小数位
        ///4:
        ///    检测值类型为数字，默认范围>0.0，如果参考范围有负数需要做描述判断列表DescList。
        ///    检测值类型，捕捉到小数位，如果超过检测参数位数，判定为定性结果
        ///    要有参考范围Range标签，Low是参考值下限，high是参考值上限。
        ///5:
        ///    参考值类型为描述，要有描述列表DescList。
        ///    这一就是描述判断列表类型
        ///6:
        ///    其他类型，要币0-6其他类型，
        /// </summary>
        public int UnitType { get; set; }

        /// <summary>
        /// 指令Id
        /// </summary>
        public int orderid { get; set; }
    }
}
