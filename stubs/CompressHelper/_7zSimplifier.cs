// 替代品：代替外部的 7-Zip 压缩库 CompressHelper（本仓库没有它）。
// WinMain 只构造 _7zSimplifier，不调用任何成员，所以这里只有空类。
namespace CompressHelper
{
    public class _7zSimplifier
    {
    }
}
