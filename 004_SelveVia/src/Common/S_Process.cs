using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace SelveVia.Common
{
    /// <summary>
    /// 실행 중인 프로세스 목록.
    /// </summary>
    public class S_Process
    {
        /// <summary>
        /// 실행 중인 프로세스마다 [0] 실행 파일 이름 (예: MyScanForDesktop.exe), [1] 프로세스 ID.
        /// </summary>
        public void GetProcessEnum(out List<String[]> processList)
        {
            processList = new List<String[]>();
            foreach (Process process in Process.GetProcesses())
            {
                processList.Add(new String[] { process.ProcessName + ".exe", process.Id.ToString() });
                process.Dispose();
            }
        }
    }
}
