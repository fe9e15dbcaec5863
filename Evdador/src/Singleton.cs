/*
 * Gives lazily created shared instances of any type with a parameterless constructor. SingletonST
 * creates it on first read without locking; SingletonMT checks, locks, then checks again so
 * concurrent first reads create one instance; Singleton inherits the locked form. Each closed
 * generic type has its own static fields.
 */
using System;

namespace Evdador
{
	/// <summary>
	/// Single threaded singleton
	/// </summary>
	internal class SingletonST<T> where T : new()
	{
		#region Constructors (1) 

		protected SingletonST()
		{
		}

		#endregion Constructors

		#region Properties (1) 

		public static T Instance
		{
			get
			{
				// Unlocked, so two threads reading at once can each create an instance.
				if (m_instance == null)
				{
					m_instance = new T();
				}
				return m_instance;
			}
		}

		#endregion Properties 

		#region Fields (1) 

		private static T m_instance = default(T);

		#endregion Fields 

	}

	/// <summary>
	/// Thread safe singleton
	/// </summary>
	internal class SingletonMT<T> where T : new()
	{
		#region Constructors (1) 

		protected SingletonMT()
		{
		}

		#endregion Constructors 

		#region Properties (1) 

		public static T Instance
		{
			get
			{
				if (m_instance == null)
				{
					lock (m_syncRoot)
					{
						// Rechecked because another thread may have created the instance while
						// this one waited for the lock.
						if (m_instance == null)
						{
							m_instance = new T();
						}
					}
				}
				return m_instance;
			}
		}

		#endregion Properties 

		#region Fields (2) 

		private static object m_syncRoot = new object();
		private static T m_instance = default(T);

		#endregion Fields 

	}

	/// <summary>
	/// Thread safe singleton
	/// </summary>
	internal class Singleton<T> : SingletonMT<T> where T : new()
	{
	}
}
