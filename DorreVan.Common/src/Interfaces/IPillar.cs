/*
 * Contract for a module chosen by UID from an image button, with setup calls, parameterised
 * activation, preferences, host frame and hibernation.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;



using DorreVan.Common.Utility;

namespace DorreVan.Common.Interfaces
{
	public interface IPillar : IHibernate
	{
        void Init();
        void Load();
        string UID { get; }
        string PathImageBttn { get; }
        string TextImageBttn { get; }

        void ActivateByParam(object _param);
        IList<PillarPreferences> Preferences { get; }
        IMainFrame MainFrame { get; set; }
    }
}
