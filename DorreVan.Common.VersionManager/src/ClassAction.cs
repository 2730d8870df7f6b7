/*
 * Describes one configured action, filled from XML, and runs it. Execute expands environment
 * variables in the assembly path and loads that file. It then resolves the class and creates an
 * instance unless IsStaticMethod is set. Next it expands variables in string parameters and
 * invokes MethodName by reflection. Logging happens only when a VersionManager has been assigned
 * from this namespace, and any failure is swallowed, so Execute then returns an empty string.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace DorreVan.Common.VersionManager
{
	/// <summary>
	/// Summary description for ClassAction.
	/// </summary>
	[ Serializable ]
	public class ClassAction
	{
		public ClassAction()
		{
			// With false as the default, Execute creates an instance of the class unless the
			// configuration sets IsStaticMethod.
			m_IsStaticMethod = false;
		}

		VersionManager _versionManager = null;

		string m_Id ;
		/// <summary>
		/// Elements are passed to the target method by position. String elements are overwritten in
		/// place with their expanded form, so a later Execute sees the already expanded values.
		/// </summary>
		object[] m_ActionParam;
		string m_ClassName;
		string m_MethodName;
		bool   m_IsStaticMethod;
		string m_AssemblyFileName;

		[ XmlAttribute ]
		public string ActionKey
		{
			get
			{
				return m_Id ;
			}
			set
			{
				this.m_Id = value ;
			}
		}

		[ XmlArray ]
		public object[] ActionParam
		{
			get
			{
				return m_ActionParam ;
			}
			set
			{
				this.m_ActionParam = value ;
			}
		}


		public string ClassName
		{
			get
			{
				return m_ClassName ;
			}
			set
			{
				this.m_ClassName = value ;
			}
		}

		// set by this same namespace
		internal VersionManager VersionManager
		{
			get
			{
				return this._versionManager ;
			}
			set
			{
				this._versionManager = value ;
			}
		}

		public string MethodName
		{
			get
			{
				return m_MethodName ;
			}
			set
			{
				this.m_MethodName = value ;
			}
		}

		public bool IsStaticMethod
		{
			get
			{
				return m_IsStaticMethod ;
			}
			set
			{
				this.m_IsStaticMethod = value ;
			}
		}

		public string AssemblyFileName
		{
			get
			{
				return m_AssemblyFileName ;
			}
			set
			{
				this.m_AssemblyFileName = value ;
			}
		}

		/// <summary>
		/// Invokes the action method
		/// </summary>
		/// <returns></returns>
		public string Execute()
		{
			// Holds the Instance of the Class
			object classInstance = null ;

			// Starts empty so that, if anything below throws, Execute returns "" instead of an
			// exception.
			object retVal = string.Empty;
			try
			{
				// we need to create if instance method
				string assemblyFileName = System.Environment.ExpandEnvironmentVariables(this.AssemblyFileName as string) ;
				if (this._versionManager != null)
				{
					this._versionManager.AddLogRecord("Excute() " + assemblyFileName) ;
				}

				Assembly asmbly ;
				Type ClassType ;
				try
				{
					// if we want to exeute external modules
				    asmbly = Assembly.LoadFrom( assemblyFileName ) ;
					ClassType = asmbly.GetType( this.ClassName ) ;
				}
				catch ( Exception e )
				{
					if (this._versionManager != null)
					{
						this._versionManager.AddLogRecord(e.StackTrace) ;
					}
					// If loading the file or looking up the type throws, the name is resolved with
					// Type.GetType instead, which also accepts an assembly-qualified name.
					ClassType = Type.GetType( this.ClassName ) ;
				}

				// no need to create object of which class containing only static methods
				if (!this.IsStaticMethod)
				{
					classInstance = Activator.CreateInstance(ClassType);
				}


				// replace enviroment variables in params
				// An action configured without a parameter list has none to expand.
				int length = m_ActionParam == null ? 0 : m_ActionParam.Length;
				for (int i=0; i< length; i++ )
				{
					// Only elements whose exact type is string are expanded; for example
					// "%TEMP%\setup.log" gets the user's temp folder, while numbers and other
					// types pass through unchanged.
					if (m_ActionParam[i].GetType() == typeof(string) )
					{
						string val = (string)this.m_ActionParam[i] ;
						this.m_ActionParam[i] = Environment.ExpandEnvironmentVariables(val) ;
					}
				}

				if (this._versionManager != null)
				{
					string firstParam = string.Empty ;
					if (this.ActionParam != null && this.ActionParam.Length > 0)
					{
						firstParam = this.ActionParam[0].ToString() ;
					}
					this._versionManager.AddLogRecord("Excute() " + this.MethodName + " " + firstParam ) ;
				}

				// classInstance stays null for static methods, and the overload is chosen by
				// matching the runtime types of ActionParam.
				retVal = ClassType.InvokeMember(this.MethodName, BindingFlags.InvokeMethod , null, classInstance, this.ActionParam ) ;
				// A void method yields null, which is mapped to "" so the ToString call at the end
				// cannot fail on it.
				if (retVal==null)
					retVal = string.Empty ;
			}
			catch (Exception ex)
			{
				if (this._versionManager != null)
				{
					string firstParam = string.Empty ;
					if (this.ActionParam != null && this.ActionParam.Length > 0)
					{
						firstParam = this.ActionParam[0].ToString() ;
					}
					// The first parameter is logged with the exception to show which action
					// failed.
					this._versionManager.AddLogRecord(ex, firstParam ) ;
				}
			}
			return retVal.ToString() ;
		}
	}
}
