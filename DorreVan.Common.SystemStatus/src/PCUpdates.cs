/*
 * Exposes the critical and recommended message lists from the alert manager to WPF bindings and
 * keeps one ModifierState that summarises them. The constructor only queues InitializeMsgList on
 * the application dispatcher, so until that runs both lists are null and ReadyToBind is false.
 * After loading, every collection change on either list reruns ResetModifierState. Property
 * setters raise PropertyChanged only on a real change. Any exception while loading leaves the
 * state at Error, and from then on nothing in this class moves it back.
 */
namespace DorreVan.Common.SystemStatus
{
  using System;
  using System.Collections.Specialized;
  using System.ComponentModel;
  using System.Windows;
  using System.Windows.Threading;
  using DorreVan.Common.Content;
  using DorreVan.Common.Messaging.Messages;

  /// <summary>
  /// Holds the critical and recommended message lists of the machine update 
  /// screen and the modifier state derived from them. Notifies the GUI window 
  /// to update when those bindings' data changes.
  /// </summary>
  public class PCUpdates : INotifyPropertyChanged
  {
    /// <summary>
    /// Holds the enum's default value until InitializeMsgList runs, and stays there if no WPF
    /// Application exists.
    /// </summary>
    ModifierState m_modifierState;

    /// <summary>
    /// ModifierState property stores current machine updates modifier's state. 
    /// This property could be used to bind modifier icon's visibility and other properties.
    /// </summary>
    public ModifierState ModifierState
    {
      get { return m_modifierState; }

      set
      {
        if (m_modifierState != value)
        {
          m_modifierState = value;
          NotifyPropertyChanged("ModifierState");
        }
      }
    }

    /// <summary> Store critical messages list </summary>
    MessageCollectionView m_crMsgList;

    /// <summary> Store recommended messages list </summary>
    MessageCollectionView m_recMsgList;

    /// <summary> Constructor: schedules loading of the message lists </summary>
    public PCUpdates()
    {
      m_readyToBind = false;

      // When Application.Current is null the lists are never loaded, so ReadyToBind stays false
      // and both list properties stay null.
      Application app = Application.Current;
      if (app != null)
      {
        // The fetch is queued at DataBind priority instead of run inline, so it happens on the
        // dispatcher thread after the constructor has returned.
        app.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.DataBind,
            new System.Windows.Threading.DispatcherOperationCallback(InitializeMsgList), null);
      }
    }

    /// <summary> CollectionChanged event handler:  Updates our modifier state </summary>
    void MsgCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (ModifierState != ModifierState.Error)
      {
        ResetModifierState();
      }
    }

    /// <summary> Fetch the message lists </summary>
    object InitializeMsgList(object param)
    {
      try
      {
        PCAlertManager alertManager = PCAlertManager.GetInstance();

        // The critical list is assigned to its field directly and raises no PropertyChanged, while
        // the recommended list goes through its setter and raises RecommendedMsgList.
        m_crMsgList = alertManager.GetCriticalMessages();
        m_crMsgList.MsgCollectionChanged += new NotifyCollectionChangedEventHandler(MsgCollectionChanged);

        RecommendedMsgList = alertManager.GetRecommendedMessages();
        m_recMsgList.MsgCollectionChanged += new NotifyCollectionChangedEventHandler(MsgCollectionChanged);

        // Runs after both handlers are attached, so the initial state matches the counts at load
        // time.
        ResetModifierState();

        // Set last, so a binding that waits on ReadyToBind finds both lists and the state already
        // in place; if any earlier step throws, it stays false.
        ReadyToBind = true;
      }
      catch (Exception) 
      {
        ModifierState = ModifierState.Error;
      }

      return null;
    }

    /// <summary> Sets ModifierState based on the message lists </summary>
    void ResetModifierState()
    {
      // Error overrides the counts. Otherwise critical wins over recommended: 0 critical and 2
      // recommended gives Recommended, 1 critical and 2 recommended gives Critical, and 0 and 0
      // gives OK.
      if (ModifierState != ModifierState.Error)
      {
        if (m_crMsgList.Count > 0)
        {
          ModifierState = ModifierState.Critical;
        }
        else if (m_recMsgList.Count > 0)
        {
          ModifierState = ModifierState.Recommended;
        }
        else
        {
          ModifierState = ModifierState.OK;
        }
      }
    }

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary> Opt-in event publisher.  Anyone can watch for updates </summary>
    private void NotifyPropertyChanged(String name)
    {
      // The event field is null when nobody has subscribed, so this check is needed before
      // invoking it.
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(name));
      }
    }

    #endregion

    /// <summary>
    /// ReadyToBind property determines whether the GUI binding is ready or not. 
    /// It's an indicator which is responsible to make sure GUI window could first finish loading 
    /// then bind to the right data source in a right time.
    /// </summary>
    bool m_readyToBind;
    public bool ReadyToBind
    {
      get { return m_readyToBind; }

      set
      {
        if (m_readyToBind != value)
        {
          m_readyToBind = value;
          NotifyPropertyChanged("ReadyToBind");
        }
      }
    }

    /// <summary> Return the critical message list </summary>
    public MessageCollectionView CriticalMsgList
    {
      get { return m_crMsgList; }
    }

    /// <summary> Return the recommended message list </summary>
    public MessageCollectionView RecommendedMsgList
    {
      get { return m_recMsgList; }

      set
      {
        if (m_recMsgList != value)
        {
          m_recMsgList = value;
          NotifyPropertyChanged("RecommendedMsgList");
        } 
      }
    }
  }
}
