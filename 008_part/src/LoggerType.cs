/// @file
/// Defines the logger class LoggerType

///@brief 按不同的类型输出日志类型
public enum LoggerType
{
    // 追加在一个日志文件里面
    Once = 0,
    // 每一分钟弄一个
    Minuter,
    // 每一个小时弄一个
    Hour,
    // 每一天一个
    Day,
    // 每个月一个
    Month
}
