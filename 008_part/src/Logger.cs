using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;
using System.Diagnostics;
/// @file
/// Defines the logger class Logger

///@brief 日志类 静态类
public static class Logger
{
    // 初始化标志判断
    private static bool m_isInitial = false;
    // 文件路径目录
    private static string m_direc = null;

    // 文件流对象引用
    private static FileStream m_fStream = null;
    // 文件流写入
    private static StreamWriter m_wStream = null;

    private static string m_preTime = null;

    // 默认异步写入
    private static bool m_bAsyncWrite = true;
    private static Queue<string> m_msgQueue = null;
    private static Thread m_msgThread = null;
    // 输出时候分文件类型 默认每一天一个记录文件
    private static LoggerType m_logType;
    // 记录文件大小数据
    private static long m_fileSize;

    private static object m_syncObj = new object();

	public static bool IsAsyncWrite
	{
		get{
			return m_bAsyncWrite;
		}
		private set
		{
			m_bAsyncWrite = value;
		}
	}

	public static bool IsClose
	{
		get;
		private set;
	}

	/**
	@brief 日志初始化 
	@param[in] type 日志分文件方式          
	@param[in] bAsyncWrite 是否异步输出          
	@param[in] fileMaxSize 文件最大容量,超过容量分文件,容量值为MB，默认值为100MB， 如果为-1则以type的方式分文件
	@return void     
	@note 路径为当前目录下的LogInfo
	*/
	public static void InitialLog_X(LoggerType type = LoggerType.Day, bool bAsyncWrite = true, int fileMaxSize = 100)
    {
        lock (m_syncObj)
        {
            m_direc = Path.Combine(Environment.CurrentDirectory, "LogInfo");
            InitialLog_X(m_direc, type, bAsyncWrite, fileMaxSize);
        }
    }

	/**
	@brief 日志初始化 
	@param[in] directory 路径          
	@param[in] type 日志分文件方式          
	@param[in] bAsyncWrite 是否异步输出          
	@param[in] fileMaxSize 文件最大容量,超过容量分文件,容量值为MB，默认值为100MB， 如果为-1则以type的方式分文件
	@return void     
	
	*/
    public static void InitialLog_X(string directory, LoggerType type = LoggerType.Day, bool bAsyncWrite = true, int fileMaxSize = 100)
    {
        lock (m_syncObj)
        {
            if (string.IsNullOrEmpty(directory))
            {
                directory = Path.Combine(Environment.CurrentDirectory, "LogInfo");
            }
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            m_direc = directory;
            // A value of 100 becomes 100 * 1024 * 1024 = 104857600 bytes; the cast to long comes
            // first so the product cannot overflow int.
            m_fileSize = fileMaxSize == -1 ? -1 : (long)fileMaxSize * 1024 * 1024;

            m_logType = type;
            m_isInitial = true;
            m_bAsyncWrite = bAsyncWrite;
            IsClose = false;

            // 设置异步输出
            if (m_bAsyncWrite)
            {
                m_msgQueue = new Queue<string>();
                // Every call starts a new writer thread and replaces the queue, so calling
                // initialization again leaves the previous thread running against the new queue.
                m_msgThread = new Thread(AsyncWrite);
                // 默认写入线程不是后台线程
                m_msgThread.IsBackground = false;
                m_msgThread.Start();
            }
        }
    }
	
	/**
	@brief 输出Info信息           
	@param[in] info 信息字符串      
	@param[in] bRecordStackTrace 是否包含调用堆栈信息      
	@return void  
	@note 如需InfoFormat 可构造字符串
	 */
	public static void Info (string info,bool bRecordStackTrace=false)
	{
		AddMsgQueue("[Info] ",info ,bRecordStackTrace) ;
	}
	
	/**
	@brief 输出Info信息         
	@param[in] format 输出格式信息      
	@param[in] args 数据      
	@return void  */
	public static void InfoFormat (string format,params object[] args)
	{
		AddMsgQueue("[Info] ",string.Format(format,args) ,false) ;
	}
	
	/**
	@brief 输出警告信息          
	@param[in] info 信息       
	@param[in] bRecordStackTrace 是否包含调用堆栈信息        
	@return void  
	@note 如需WarnFormat 可构造字符串
	*/
	public static void Warn (string info,bool bRecordStackTrace=false)
	{
		AddMsgQueue("[Warn] ",info ,bRecordStackTrace) ;
	}
	
	/**
	@brief 输出警告信息          
	@param[in] format 输出格式信息      
	@param[in] args 数据      
	@return void  */
	public static void WarnFormat (string format,params object[] args)
	{
		AddMsgQueue("[Warn] ",string.Format(format,args) ,false) ;
	}


	/**
	@brief 输出错误信息          
	@param[in] info 信息       
	@param[in] bRecordStackTrace 是否包含调用堆栈信息        
	@return void  
	@note 如需ErrorFormat 可构造字符串
	*/
	public static void Error (string info,bool bRecordStackTrace =false)
	{
		AddMsgQueue("[Error] ",info ,bRecordStackTrace) ;
	}
	
	/**
	@brief 输出Error信息          
	@param[in] format 输出格式信息      
	@param[in] args 数据      
	@return void  */
	public static void ErrorFormat (string format,params object[] args)
	{
		AddMsgQueue("[Error] ",string.Format(format,args) ,false) ;
	}


	/**
	@brief 输出异常信息           
	@param[in] info 信息       
	@param[in] bRecordStackTrace 是否包含调用堆栈信息        
	@return void  
	@note 默认会记录调用堆栈,如需ExceptionFormat 可构造字符串
	*/
	public static void Exception (string info,bool bRecordStackTrace =true)
	{
		AddMsgQueue("[Exception] ",info ,bRecordStackTrace) ;
	}
	
	/**
	@brief 输出Exception信息          
	@param[in] format 输出格式信息      
	@param[in] args 数据      
	@return void  */
	public static void ExceptionFormat (string format,params object[] args)
	{
		AddMsgQueue("[Exception] ",string.Format(format,args) ,false) ;
	}


	/**
	@brief 输出致命异常信息         
	@param[in] info 信息       
	@param[in] bRecordStackTrace 是否包含调用堆栈信息        
	@return void  
	@note 如需FatalFormat 可构造字符串
	*/
    public static void Fatal(string info, bool bRecordStackTrace = false)
    {
        AddMsgQueue("[Fatal] ", info, bRecordStackTrace);
    }
	
	/**
	@brief 输出Fatal信息          
	@param[in] format 输出格式信息      
	@param[in] args 数据      
	@return void  */
	public static void FatalFormat (string format,params object[] args)
	{
		AddMsgQueue("[Fatal] ",string.Format(format,args) ,false) ;
	}
	
    // 检查时间,写入日志
    private static void DateTimeCheck()
    {
        string checkTime = null;
        switch (m_logType)
        {
            // 分钟
            case LoggerType.Minuter:
                // Only the minute field is compared, so a new file starts whenever it differs from
                // the previous token, e.g. "07" to "08"; the same minute in a later hour still
                // matches.
                checkTime = DateTime.Now.ToString("mm");
                break;
            // 小时
            case LoggerType.Hour:
                checkTime = DateTime.Now.ToString("HH");
                break;
            // 天
            case LoggerType.Day:
                checkTime = DateTime.Now.ToString("dd");
                break;
            // 月
            case LoggerType.Month:
                checkTime = DateTime.Now.ToString("MM");
                break;
            // 一直追加在一个日志文件里面
            case LoggerType.Once:
                if (m_fStream != null)
                {
                    return;
                }
                checkTime = string.Empty;
                break;
        }
        lock (m_syncObj)
        {
            // When a size limit is set, the file is kept only while it is within the limit and
            // the period token is unchanged; exceeding the size opens a new file even within
            // the same period. With -1 only the period token decides.
            if (m_fileSize == -1 || m_fStream == null || m_fStream.Length <= m_fileSize)
            {
                if (checkTime == m_preTime)
                {
                    return;
                }
            }
        }
        m_preTime = checkTime;
        CreateFileStream(GetFilePath());
    }

    // 创建一个文件流对象
    private static void CreateFileStream(string file)
    {
        lock (m_syncObj)
        {
            if (m_fStream != null)
            {
                // The writer is flushed before the underlying stream so its buffered text reaches
                // the file before it is closed.
                m_wStream.Flush();
                m_fStream.Flush();
                m_fStream.Close();
            }
            m_fStream = new FileStream(file, FileMode.Append, FileAccess.Write);
            m_wStream = new StreamWriter(m_fStream);
            m_wStream.AutoFlush = false;
        }
    }

    // 获取文件路径
    private static string GetFilePath()
    {
        // The name carries the second of creation, so two rotations within one second append to
        // the same file because the stream is opened in Append mode.
        return Path.Combine(m_direc, DateTime.Now.ToString("yyyyMMdd_HHmmss")) + ".log";
    }

    // 写入到日志队列里面
    private static void AddMsgQueue(string type, string msg, bool bRecordStackTrace)
    {
        lock (m_syncObj)
        {
            // After Close, messages are dropped silently and no implicit initialization happens.
            if (IsClose)
            {
                return;
            }
            if (!m_isInitial)
            {
                // The first message initializes the logger with the defaults: per-day files of 100
                // MB in the LogInfo folder and asynchronous writing.
                InitialLog_X(LoggerType.Day);
            }
            if (m_bAsyncWrite && m_msgThread != null)
            {
                // Each new message makes the writer a foreground thread again, so it is not cut
                // off at exit before the message is written.
                m_msgThread.IsBackground = false;
            }
            // 检查时间看看是否需要把输出弄到一个新的文件里面
            DateTimeCheck();

            if (bRecordStackTrace)
            { // 加入调用堆栈
                // 3代表 往上越三个调用栈,即当前完整调用栈的第三个调用栈的信息
                msg += "\r\n" + RecordStackTrace(3);
            }

            string info = "";
            // Each entry is the timestamp, then the level tag, then the message on its own line,
            // followed by two spaces; WriteLine then ends it.
            info = string.Format("{1} {0}\r\n{2}\r\n  ", type, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), msg);
            if (m_bAsyncWrite)
            {
                m_msgQueue.Enqueue(info);
            }
            else
            {
                m_wStream.WriteLine(info);
            }
        }
    }

    // 刷新输出缓冲
    public static void Flush()
    {
        lock (m_syncObj)
        {
            if (m_wStream != null)
            {
                m_wStream.Flush();
                m_fStream.Flush();
            }
        }
    }

    // 关闭日志
    public static void Close()
    {
        lock (m_syncObj)
        {
            // In async mode the writer thread closes the streams on its next pass, while in sync
            // mode the streams are closed here.
            IsClose = true;
            if (!m_bAsyncWrite && m_wStream != null)
            {
                m_wStream.Close();
                m_fStream.Close();
                m_wStream = null;
                m_fStream = null;
                m_preTime = null;
            }
        }
    }

    // 异步方式写
    private static void AsyncWrite()
    {
        try
        {
            while (true)
            {
                lock (m_syncObj)
                {
                    bool bFlush = false;
                    if (m_msgQueue.Count > 0)
                    {
                        bFlush = true;
                    }
                    while (m_msgQueue.Count > 0)
                    {
                        string msg = m_msgQueue.Dequeue();
                        m_wStream.WriteLine(msg);
                    }
                    if (bFlush)
                    {
                        Flush();
                    }
                    // 退出线程
                    if (IsClose)
                    {
                        m_wStream.Close();
                        m_fStream.Close();
                        break;
                    }
                }
                // Writes are batched, so a queued message can take up to about half a second to
                // reach the file.
                Thread.Sleep(500);
                lock (m_syncObj)
                {
                    // The thread turns into a background thread only while the queue is empty, so
                    // process exit can still wait for pending messages but is not held up by an
                    // idle writer.
                    m_msgThread.IsBackground = m_msgQueue.Count == 0;
                }
            }
        }
        catch
        {
            // 防止线程崩溃,导致程序不可预知的问题
        }
    }

    // 记录调用堆栈 默认index=1调用堆栈，为1 的时候 表示当RecordStackTrace()后面将调用堆栈列表出来
    // 需要更高级调用堆栈则往上累加即可
    public static string RecordStackTrace(int index = 1)
    {
        // The frames are taken with file information so that line numbers can be read; these come
        // out as 0 when no symbol files are present.
        StackFrame[] stack_frame_Array = new StackTrace(true).GetFrames();
        StringBuilder str = new StringBuilder(3000);
        // 调用堆栈
        for (int i = index; i < stack_frame_Array.Length; ++i)
        {
            // 调用的类以及具体的方法名称
            str.AppendFormat("\r\n    class={0} function={1} line={2}", stack_frame_Array[i].GetMethod().DeclaringType.Name, stack_frame_Array[i].GetMethod().Name, stack_frame_Array[i].GetFileLineNumber());
        }
        return string.Format("  StackTrace :{0}", str);
    }
}
