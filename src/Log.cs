/*
 * Appends timestamped messages to a log file created on first use in a log folder under the
 * application base directory. Each line is flushed at once, and any exception is printed to the
 * console instead.
 */
using System;
using System.IO;
class Log
{
	static FileStream smFile;
	static StreamWriter sw;//保存log的文件对象
	public Log()
	{
	}
	static string strPath = string.Empty;
	static string filename = string.Empty;
	public static void WriteLog(string sMsg)
	{
		// Empty messages are skipped.
		if(sMsg != string.Empty)
		{
			try {
				if(smFile == null)
				{
					strPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"log\";
					filename = DateTime.Now.ToString("yy-MM-dd HH-mm-ss")+ ".log";
					if(!Directory.Exists(strPath))
						Directory.CreateDirectory(strPath);
					smFile = new FileStream (strPath+filename,FileMode.Create);
					sw = new StreamWriter (smFile);
				}
				if ( smFile != null)
				{
					sw.WriteLine (DateTime.Now.ToString ()+" $$ "+sMsg+'\n');
					sw.Flush ();
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}
	}
}
