using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Evdador
{
	/// <summary>
	/// Gives access to the currently executing application.
	/// </summary>
	/// <permission cref="SecurityPermission">
	/// <IPermission class="SecurityPermission" version="1" Flags="UnmanagedCode"/>
	/// </permission>
	public sealed class Application
	{

		#region Methods (2) 

		// Public Methods (2) 

		/// <summary>
		/// This is a very very basic app-marshalling routine.  It uses a technique
		/// found here: http://www.codeproject.com/cs/design/onlyoneinstance.asp
		/// </summary>
		public static bool IsFirstInstance()
		{
			// We use the executing assembly's file name
			// to produce a system unique named synchronisation object
			String str = Assembly.GetExecutingAssembly().Location;
			FileSystemInfo fsInfo = new FileInfo(str);
			String importantName = fsInfo.Name;
			String guidStr = @"Global\" + importantName;

			bool isFirstInstance = false;

			m_instanceMutex = new Mutex(true, guidStr, out isFirstInstance);

			if (isFirstInstance)
			{
				m_instanceMutex.ReleaseMutex();
			}

			return isFirstInstance;
		}

		/// <summary>
		/// Returns an array of System.Diagnostic.Process for as many instances
		/// of the currently executing process that can be found.
		/// </summary>
		/// <returns></returns>
		public static System.Diagnostics.Process[] GetProcesses()
		{
			System.Diagnostics.Process current = System.Diagnostics.Process.GetCurrentProcess();
			System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName(current.ProcessName);

			//assume that a displayed process with the same name and file path is another instance
			List<Process> list = new List<Process>();
			foreach (Process process in processes)
			{
				// Another user's or another bitness's process refuses MainModule, so it counts as
				// another path.
				bool samePath = false;
				try
				{
					samePath = (process.Id != current.Id) &&
						(process.MainModule.FileName == current.MainModule.FileName);
				}
				catch (System.ComponentModel.Win32Exception)
				{
				}
				if (samePath &&
					(process.MainWindowHandle != System.IntPtr.Zero))
				{
					list.Add(process);
				}
			}
			Process[] retValue = new Process[list.Count];
			list.CopyTo(retValue);
			return retValue;
		}
		#endregion Methods 

		#region Fields (1) 

		private static Mutex m_instanceMutex = null;

		#endregion Fields 

	}

}
