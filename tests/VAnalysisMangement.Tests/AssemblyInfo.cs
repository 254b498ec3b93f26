// 测试共用静态连接与工作目录，不能并行
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
