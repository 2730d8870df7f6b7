/*
 * Holds one detected problem as a bindable object: its severity, type, title, description and the
 * action handler tied to it. Every setter compares the new value with the stored one and raises
 * PropertyChanged with the property name only on a real change, so assigning the same value again
 * sends observers no event.
 */
using System;
using System.ComponentModel;
using DorreVan.Common.ActionHandler;
using HP.ActiveSupportLibrary;

namespace DorreVan.Common.SystemStatus
{
	/// <summary>
	/// Represents a single problem that can be detected by the Health Check tool
	/// </summary>
	public class HealthCheckProblem: INotifyPropertyChanged
	{
		/// <summary>
		/// Represents the severity of a problem
		/// </summary>
		public enum ProblemSeverity
		{
			UPDATE,
			WARN,
			CRITICAL
		}

		/// <summary>
		/// Represents the type of a problem
		/// </summary>
		public enum ProblemType
		{
			UPDATE,
			SECURITY,
			COMPATIBILITY,
			PERFORMANCE,
			OTHER
		}

		/// <summary>
		/// This is the implmentation of the INotifyPropertyChanged interface
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		// Backing variables for the properties of this object
		private ProblemSeverity severity;
		private ProblemType type;
		private string title;
		private string description;
		private IActionHandler action;

		/// <summary>
		/// Notifies all the observers of the PropertyChanged event
		/// </summary>
		/// <param name="name">Name of the property that changed</param>
		private void NotifyPropertyChanged(string name)
		{
			// Copies the delegate to a local first, so a handler removed on another thread between
			// the null check and the call cannot leave a null delegate to invoke.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

		/// <summary>
		/// Severity of this problem, this is a non binable property
		/// </summary>
		public ProblemSeverity Severity 
		{
			get
			{
				return severity;
			}
			set
			{
				if (severity != value)
				{
					severity = value;
					NotifyPropertyChanged("Severity");
				}
			}
		}

		/// <summary>
		/// Type of this problem, this is a non binable property
		/// </summary>
		public ProblemType Type 
		{
			get
			{
				return type;
			}
			set
			{
				if (type != value)
				{
					type = value;
					NotifyPropertyChanged("Type");
				}
			}
		}

		/// <summary>
		/// title of this problem
		/// </summary>
		public string Title
		{
			get
			{
				return title;
			}
			set
			{
				// String inequality compares contents, so an equal string held in a different
				// instance raises no event; null and empty count as different.
				if (title != value)
				{
					title = value;
					NotifyPropertyChanged("Title");
				}
			}
		}

		/// <summary>
		/// Short description for this problem, generally not longer than a few
		/// sentences
		/// </summary>
		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				if (description != value)
				{
					description = value;
					NotifyPropertyChanged("Description");
				}
			}
		}

		/// <summary>
		/// Action that will fix or give more information about the problem
		/// </summary>
		public IActionHandler Action
		{
			get
			{
				return action;
			}
			set
			{
				// Compares references, so a different handler object always raises the event even
				// if it would behave the same.
				if (action != value)
				{
					action = value;
					NotifyPropertyChanged("Action");
				}
			}
		}
	}
}
