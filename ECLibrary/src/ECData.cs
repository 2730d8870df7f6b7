/*
 * Keeps the catalog of categories and experiences shown to the user and rebuilds it on a
 * BackgroundWorker from installed-program registry entries and from RSS feeds whose URLs are
 * templates held in registry values. A run goes through initFiltersAndFeeds, then readAllFeeds,
 * then icon lookup, then pending fetches. readAllFeeds clears every keeper flag, reads local
 * programs, reads each feed (primary URL, then alternate), applies the what's-new and adoption
 * rules, cleans up what is shown and hidden, sorts, and saves. The two ObservableCollections
 * belong to the Dispatcher of the thread that created the object, so members that touch them
 * marshal themselves through CheckAccess and Dispatcher.Invoke. Registry monitors, locale changes
 * and feed TTLs set needUpdate or move nextUpdate, and tick turns those into a new run.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Cache;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using System.Threading;
using Microsoft.Win32;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Security.Cryptography;

namespace DorreVan.ECenter.ECLibrary
{
   /// <summary>
   /// Singleton that holds all of this state. The constructor records itself in singleton, so
   /// Create is the way to obtain the instance. As a DispatcherObject it is bound to the thread
   /// that constructed it, and every CheckAccess call in the marshalling members compares against
   /// that thread.
   /// </summary>
   public class ECData : DispatcherObject, INotifyPropertyChanged
   {
      public event PropertyChangedEventHandler PropertyChanged;
      /// <summary>
      /// Raises PropertyChanged with the given property name. It is used after the collections are
      /// re-sorted and when InitialCategory changes, so bound views read the values again.
      /// </summary>
      private void NotifyPropertyChanged(String info)
      {
         if (PropertyChanged != null)
         {
            PropertyChanged(this, new PropertyChangedEventArgs(info));
         }
      }

      /// <summary>
      /// Visible categories. show and hide move categories between this collection and
      /// hidden_Categories. Categories created in this class start in hidden_Categories through
      /// AddHidden, and cleanupShowHide later shows the non-empty ones.
      /// </summary>
      private ObservableCollection<ECCategory> shown_Categories;
      /// <summary>
      /// Categories that are not visible: new ones, empty ones, and ones whose id is on the saved
      /// hidden list. find and findguid search this collection after shown_Categories, so a match
      /// here overrides one in the shown list.
      /// </summary>
      private ObservableCollection<ECCategory> hidden_Categories;
      /// <summary>
      /// Text lines written by visuallog and exposed as Log. Each line is inserted at index 0, so
      /// the newest line comes first.
      /// </summary>
      private ObservableCollection<string> logstore;

      // targeting info
      private string gbu;
      /// <summary>
      /// These targeting values are fetched again from ECUtil at the start of every run by
      /// initFiltersAndFeeds. They are substituted into feed URL templates, compared with the offer
      /// and allbut lists in meetsCommonCriteria, matched against hpec:link attributes, and
      /// appended to redirect links.
      /// </summary>
      private string retailer;
      private string model;
      private string brand;
      private string language;
      private string country;
      private string release;
      private string version;
      private string prodnumber;

      /// <summary>
      /// Replaced by readXML for each feed. The XPath lookups for hpec:actionText and
      /// hpswc:windowsUninstallKey resolve their prefixes through it, so it must be set before any
      /// item of that feed is parsed.
      /// </summary>
      private XmlNamespaceManager m_Nsmgr;

      private String initialcategory;
      /// <summary>
      /// Set once, at the end of the constructor, from ECGadgetInterface. The setter raises
      /// PropertyChanged only when the new string differs by value from the current one.
      /// </summary>
      public String InitialCategory
      {
         get
         {
            return initialcategory;
         }
         set
         {
            if (value != initialcategory)
            {
               initialcategory=value;
               NotifyPropertyChanged("InitialCategory");
            }
         }
      }

      public ObservableCollection<ECCategory> ShownCategories
      {
         get
         {
            return shown_Categories;
         }
      }

      public ObservableCollection<ECCategory> HiddenCategories
      {
         get
         {
            return hidden_Categories;
         }
      }

      public ObservableCollection<string> Log
      {
         get
         {
            return logstore;
         }
      }

      private static string LogSource="ECData";

      /// <summary>
      /// Stored in internalData rather than in a field here, so it is written out with the next
      /// saveInternalData.
      /// </summary>
      public bool NetworkApproved
      {
         get
         {
            return internalData.NetworkApproved;
         }
         set
         {
            internalData.NetworkApproved=value;
         }
      }

      public XmlNamespaceManager Nsmgr
      {
         get
         {
            return m_Nsmgr;
         }
         set
         {
            m_Nsmgr=value;
         }
      }

      /// <summary>
      /// The constructor assigns singleton itself, so discarding the result of the new expression
      /// is enough. Later calls return the same instance.
      /// </summary>
      public static ECData Create()
      {
         if (singleton == null)
         {
            new ECData();
         }
         return singleton;
      }

      /// <summary>
      /// Orders registry value names with String.Compare, which compares character by character
      /// using the current culture. For example, "1", "2", "10" sort as "1", "10", "2". Both the
      /// order in which feeds are read and the "4" cutoff in initFiltersAndFeeds follow this order.
      /// </summary>
      private class StringComparer: IComparer
      {
         int IComparer.Compare( Object l, Object r )
         {
            return String.Compare((string)l, (string)r);
         }
      }

      /// <summary>
      /// Orders numeric strings by value. Comparing "2" with "10" gives 2-10 = -8, so "2" comes
      /// first. Int32.Parse throws for a string that is not an integer.
      /// </summary>
      private class IntegerComparer: IComparer
      {
         int IComparer.Compare( Object l, Object r )
         {
            return Int32.Parse(l as string)-Int32.Parse(r as string);
         }
      }

      // registry access flag selecting the 64-bit registry view
      private const int KEY_WOW64_64KEY=0x0100;

      /// <summary>
      /// The order of these steps matters. singleton is set before anything else so Create and
      /// bitmapimageFromUrlHelper can reach it. Persisted data is loaded before doReads because the
      /// worker reads internalData and newConfigFile. The collections exist before the worker
      /// starts filling them.
      /// </summary>
      private ECData()
      {
         singleton=this;
         loadInternalData();
         logstore=new ObservableCollection<string>();
         shown_Categories=new ObservableCollection<ECCategory>();
         hidden_Categories=new ObservableCollection<ECCategory>();
         updateRunning=false;

         //On startup, we need to do a read when the updater
         //intiializes because we want to see what's new
         needUpdate=true;
         // Starts the first run at once. doReads clears needUpdate when it actually starts the
         // worker.
         doReads();

         //Now register coverage for registry updates
         regmon32=new RegistryMonitor("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
         regmon32.RegChanged+=new EventHandler(OnUninstallChanged);
         regmon32.Start();
         regmon64a=new RegistryMonitor("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
         // Adding KEY_WOW64_64KEY to the access mask makes a 32-bit process open the 64-bit view
         // of the key instead of the redirected one.
         regmon64a.AdditionalSam=KEY_WOW64_64KEY;
         regmon64a.RegChanged+=new EventHandler(OnUninstallChanged);
         regmon64a.Start();
         regmon64b=new RegistryMonitor("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer");
         regmon64b.AdditionalSam=KEY_WOW64_64KEY;
         regmon64b.RegChanged+=new EventHandler(OnUninstallChanged);
         regmon64b.Start();
         // Setup handler to notice preference changes, such as Language 
         SystemEvents.UserPreferenceChanging+=this.OnPreferenceChanging;
         // Assigned through the property, not the field, so listeners get the PropertyChanged
         // notification.
         InitialCategory=ECGadgetInterface.getInitialCategory();
      }

      /// <summary>
      /// Persisted state: hidden category ids, excluded experience guids, per-URL reload times and
      /// failure counts, the NetworkApproved flag, and the new-config flag. Loaded by
      /// loadInternalData and written by saveInternalData.
      /// </summary>
      ECInternalData internalData;

      /// <summary>
      /// The feed URL currently being read. readAllFeeds sets it before each readXML call and
      /// resets it to null afterwards. readRSSChannel and the item readers copy it into TTL records
      /// and Feed fields. It is still null while readARP runs.
      /// </summary>
      String currenturl= null;
      /// <summary>
      /// The rssFeedSources key of the feed currently being read; it is used only in log messages.
      /// </summary>
      String currentkey= null;
      RegistryMonitor regmon32;
      RegistryMonitor regmon64a;
      RegistryMonitor regmon64b;

      /// **********************************************
      /// Batch update section
      /// **********************************************
      private DateTime nextUpdate;
      /// <summary>
      /// Set by the registry monitors, by locale changes, by tick once nextUpdate has passed, and
      /// by the NeedUpdate setter. doReads clears it only when it actually starts a run, so a
      /// request made during a run survives until a later tick.
      /// </summary>
      private bool needUpdate;
      /// <summary>
      /// True from RunWorkerAsync until RunWorkerCompleted. It keeps doReads from calling
      /// RunWorkerAsync on a busy worker, which would throw InvalidOperationException.
      /// </summary>
      private bool updateRunning;
      BackgroundWorker worker=null;

      /// <summary>
      /// Creates the worker on first use and wires its two handlers exactly once. While a run is in
      /// progress the call does nothing and leaves needUpdate as it was.
      /// </summary>
      private void doReads()
      {
         if (worker==null)
         {
            worker=new BackgroundWorker();
            worker.DoWork+= new DoWorkEventHandler(_backgroundWorker_DoWork);
            worker.RunWorkerCompleted+= new RunWorkerCompletedEventHandler(_backgroundWorker_RunWorkerCompleted);
         }
         if (!updateRunning)
         {
            needUpdate=false;
            updateRunning=true;
            worker.RunWorkerAsync();
         }
      }

      /// <summary>
      /// Runs on a thread-pool thread and repeats the whole sequence after any exception. At most
      /// 11 attempts are made: the eleventh exception makes exceptions equal 11, which is over 10,
      /// and the loop ends without a clean run.
      /// </summary>
      private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs eventargs)
      {
         int exceptions = 0;
         bool success = false;
         DateTime nowTime = DateTime.Now;
         do
         {
            try
            {
               // Detached for the run so the many adds and removes below do not each reach
               // updatehidden. Removing a handler that is not attached does nothing, so repeating
               // this line on a retry is harmless. It is reattached once after the loop, whether
               // the run succeeded or gave up.
               shown_Categories.CollectionChanged -= new NotifyCollectionChangedEventHandler(ECGadgetInterface.updatehidden);
               // Order of steps: targeting values and feed URLs first, then the feeds that need
               // them, then icons for the experiences that survived, then the pending fetch queue.
               initFiltersAndFeeds();
               readAllFeeds();
               findARPBitmaps();
               doPendingFetch();
               success=true;
            }
            catch (Exception e)
            {
               ECLogger.Log(String.Format("Caught unexpected exception in background worker:{0}",e.Message));
               ECLogger.Log(0, LogSource, e.Message, e);
               exceptions++;
               if (exceptions>10)
               {
                  success = true;
               }
            }
         }
         while (!success);

         shown_Categories.CollectionChanged += new NotifyCollectionChangedEventHandler(ECGadgetInterface.updatehidden);

         //Performance analysis
         DateTime endTime = DateTime.Now;
         // Wall-clock time of the whole run, retries included; it is used only for the two log
         // lines.
         TimeSpan delta = endTime - nowTime;
         double ms = delta.TotalMilliseconds;
         ECLogger.Log("Update completed at "+ECUtil.DateTime2String(ECUtil.Now())+" taking "+ms+" msecs with "+exceptions+" exceptions.");
         Console.WriteLine("RSS Update took "+ms+"msecs.");
      }

      /// <summary>
      /// Clears updateRunning so doReads can start again. If the run began with newConfigFile set,
      /// initFiltersAndFeeds skipped the later feeds. Clearing the flag and calling doReads here
      /// starts a second run that reads all of them.
      /// </summary>
      private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
      {
         ECLogger.Log("Next update at " + ECUtil.DateTime2String(nextUpdate));
         updateRunning=false;
         if (newConfigFile)
         {
            newConfigFile=false;
            doReads();
         }
      }

      private bool newConfigFile = false;

      /// <summary>
      /// Rebuilds rssFeedSources from scratch on every run. Each registry value under the feeds key
      /// holds a URL template. nextUpdate is reset to one day ahead here; during the run,
      /// adjustNextUpdate can only pull it earlier and forceNextUpdate can set it to a backoff
      /// time.
      /// </summary>
      private void initFiltersAndFeeds()
      {
         // default to try re-read one day from now
         nextUpdate=ECUtil.Now()+new TimeSpan(1,0,0,0);
         ECLogger.Log(String.Format("Initializing next update to default '{0}'",ECUtil.DateTime2String(nextUpdate)));
         rssFeedSources=new SortedList(new ECData.StringComparer());

         // get the targeting info
         gbu    =ECUtil.getGBU();
         retailer=ECUtil.getRetailer();
         model  =ECUtil.getModel();
         brand  =ECUtil.getBrand();
         language=ECUtil.getLanguage();
         country=ECUtil.getCountry();
         release=ECUtil.getRelease();
         version=ECUtil.getVersion();
         prodnumber=ECUtil.getProdNumb();


         // Open the registry
         RegistryKey RSSSetup=ECUtil.HKExperienceCenterFeeds();
         if (RSSSetup!=null)
         {
            // store all data into a dictionary
            String[] urls=RSSSetup.GetValueNames();
            // sort into order based on a presumed fixed set of keys
            Array.Sort(urls,new StringComparer());
            // Example: value names "1", "2", and "1" plus the alternate suffix produce two pairs.
            // Pair "1" gets both a PriURI and an AltURI; pair "2" gets only a PriURI.
            foreach (string k in urls)
            {
               String value=RSSSetup.GetValue(k,null) as String;
               String key=value;
               // When a new config file was just created, only names up to "4" in this order are
               // queued. "3" and "4" are kept (CompareTo gives 0 for "4"). "5", and also "40",
               // stop the loop together with everything after them.
               if (k.CompareTo("4")>0 && newConfigFile==true)
               {
                  ECLogger.Log("Skipping the remote update feeds this time since new config file was created.");
                  break;
               }
               // Empty values and non-string values are skipped. The placeholders are plain text
               // replacements, so a template that contains none passes through unchanged.
               if (value!=null && !value.Equals(""))
               {
                  value=value.Replace("%gbu%",gbu);
                  value=value.Replace("%release%",release);
                  value=value.Replace("%retailer%",retailer);
                  value=value.Replace("%model%",model);
                  value=value.Replace("%brand%",brand);
                  value=value.Replace("%lang%",language);
                  value=value.Replace("%cc%",country);
                  value=value.Replace("%version%",version);
                  value=value.Replace("%prodnumber%",prodnumber);  
                  // Search for alternates and handle
                  int x=k.IndexOf(ECConstants.ECAlternateFeedSuffix);
                  string subkey=k;
                  if (x>-1)
                  {
                     subkey=k.Substring(0,x);
                  }
                  ECFeedPair pair=null;
                  if (!rssFeedSources.ContainsKey(subkey))
                  {
                     pair=new ECFeedPair();
                     rssFeedSources.Add(subkey,pair);
                  }
                  else
                  {
                     pair=(ECFeedPair)rssFeedSources[subkey];
                  }

                  if (x>-1)
                  {
                     pair.AltURI=value;
                     ECLogger.Log(String.Format("Queueing alternate '{0}' '{1}' as '{2}'",k,key,value));
                  }
                  else
                  {
                     pair.PriURI=value;
                     ECLogger.Log(String.Format("Queueing '{0}' '{1}' as '{2}'",k,key,value));
                  }
               }
            }
            RSSSetup.Close();
         }
      }

      /// <summary>
      /// Maps feed name to ECFeedPair, kept in StringComparer order, so readAllFeeds reads the
      /// feeds in that order.
      /// </summary>
      SortedList rssFeedSources;
      /// <summary>
      /// Uninstall key names found by readARP in the current run. readRSSItem_Opportunity checks
      /// hpswc:excludeOnInstall against this list, which works because readARP runs before any feed
      /// is read.
      /// </summary>
      String[] currentWUKList=null;

      /// <summary>
      /// Moves nextUpdate earlier, never later. A t already in the past is ignored. Otherwise t
      /// replaces nextUpdate when nextUpdate has already passed or lies after t. Example: now
      /// 10:00, nextUpdate tomorrow 10:00, t today 12:00 gives 12:00; a later call with 15:00
      /// leaves 12:00.
      /// </summary>
      private void adjustNextUpdate(DateTime t)
      {
         DateTime nowTime=ECUtil.Now();
         if (nowTime.CompareTo(t)>0)
         {
            // it's in the past, no point adjusting
            return;
         }
         if (nowTime.CompareTo(nextUpdate)>0 || nextUpdate.CompareTo(t)>0)
         {
            nextUpdate=t;
            ECLogger.Log(String.Format("Adjusting next update to '{0}'",ECUtil.DateTime2String(t)));
         }
      }

      /// <summary>
      /// Unlike adjustNextUpdate, accepts any future time, even one later than the current
      /// nextUpdate. The failure backoff uses it to move the next run out to the backoff time.
      /// </summary>
      private void forceNextUpdate(DateTime t)
      {
         if (t>ECUtil.Now())
         {
            nextUpdate=t;
         }
      }

      /// <summary>
      /// Works as mark and sweep. setKeepers(false) clears every keeper flag, each source that
      /// still produces a category or experience sets its flag back to true, and cleanupShowHide
      /// drops whatever stayed false. Local programs are read before any feed because activity
      /// items and excludeOnInstall use what readARP found.
      /// </summary>
      private void readAllFeeds()
      {
         // prepare for removal of unneeded experiences and categories
         setKeepers(false);
         createDefaultCategories();

         // Resets the aggregate failure counter. The per-URL counts remain and still drive
         // setExponentialDelayForReload.
         internalData.clrUrlFailure("All");

         // always look at local WUKs
         ECLogger.Log(String.Format("Start looking at all WUKs on system"));
         readARP();
         ECLogger.Log(String.Format("Ended processing all WUKs on system"));

         for (int k=0;k<rssFeedSources.Count;k++)
         {
            ECFeedPair pair=(ECFeedPair)rssFeedSources.GetByIndex(k);
            String priURI = pair.PriURI;
            String altURI = pair.AltURI;
            String istr=String.Empty;
            bool tryAlternate;
            // Picks the first URL to try: the primary if it is set, otherwise the alternate with
            // nothing to fall back to. A pair with neither URL is skipped.
            if (priURI.Length>0)
            {
               currenturl=priURI;
               tryAlternate=false;
            }
            else if (altURI.Length==0)
            {
               continue;
            }
            else
            {
               currenturl=altURI;
               tryAlternate=true;
               istr = " alternate ";
            }

            currentkey=(String)rssFeedSources.GetKey(k);
            bool success=false;
            bool tryPrimary=false;
            // Trace with both URLs set. The first pass reads the primary and sets tryPrimary. If
            // that read fails, the second pass switches currenturl to the alternate and sets
            // tryAlternate, so the loop ends after that read whatever its result. An empty
            // alternate breaks out instead. A loop that starts on the alternate runs once.
            do
            {
               if (!tryAlternate)
               {
                  if (tryPrimary)
                  {
                     tryPrimary=true;
                     currenturl=altURI;
                     tryAlternate=true;
                     istr="alternate";
                     if (currenturl.Length==0)
                     {
                        break;
                     }
                  }
               }
               try
               {
                  // Set before the read so a failure sends the next pass to the alternate.
                  tryPrimary=true;
                  ECLogger.Log(String.Format("Start loading '{0}' '{1}' '{2}'",currentkey,istr,currenturl));
                  // readXML returns false when no stream could be obtained. An exception from
                  // fetching or parsing lands in the catch below and also counts as a failure.
                  success=readXML(currenturl);
               }
               catch (Exception e)
               {
                  // get at the really kind message we may have embedded
                  while (e.InnerException!=null)
                  {
                     e=e.InnerException;
                  }
                  ECLogger.Log(String.Format("Caught exception while trying to load '{0}' '{1}':{2}",currentkey,currenturl,e.Message));
                  ECLogger.Log(0,LogSource,e.Message,e);
                  success=false;
               }
            } while (!tryAlternate && !success);
            currenturl=null;
            currentkey=null;
         }
         // at this point, all items have been gathered, now do post-processing
         // mark new category anything that's old enough as non-new
         whatsNew();
         // handle adoption of unexpected arp items
         adoption();
         // hide empty categories
         // show categories which weren't hidden and have items
         cleanupShowHide();

         // now use the sorting rules
         applySortingRules();

         // write to a persistence
         saveInternalData();

         // finally notify downlevel engine of app addition(s)
         ECCategory cat=find(ECConstants.NewCategoryID);
         if (cat!=null)
         {
            ECGadgetInterface.updateRegs(cat.Experiences);
         }
      }

      /// <summary>True when the next tick reads the feeds: they are due, or something changed.</summary>
      public bool isUpdateRequired()
      {
         return needUpdate || ECUtil.Now().CompareTo(nextUpdate)>0;
      }

      /// <summary>Makes the next tick read the feeds.</summary>
      public bool NeedUpdate
      {
         set { needUpdate=value; }
      }

      /// <summary>Reads the feeds now, such as once the user has agreed to their use.</summary>
      public void RemoteRead()
      {
         doReads();
      }

      /// <summary>Stops watching the installed programs (while the page sleeps).</summary>
      public void RegistryMonitorsSTOP()
      {
         regmon32.Stop();
         regmon64a.Stop();
         regmon64b.Stop();
      }

      /// <summary>Watches the installed programs again.</summary>
      public void RegistryMonitorsRUN()
      {
         regmon32.Start();
         regmon64a.Start();
         regmon64b.Start();
      }

      /// <summary>
      /// Expected to be called periodically by the host. It turns an elapsed nextUpdate into
      /// needUpdate and starts a run. If a run is already going, doReads does nothing and
      /// needUpdate stays set, so the next tick tries again.
      /// </summary>
      public void tick()
      {
         if (ECUtil.Now().CompareTo(nextUpdate)>0)
         {
            needUpdate=true;
         }

         if (needUpdate)
         {
            doReads();
         }
      }

      /// <summary>
      /// Executes when the HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall has changed
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void OnUninstallChanged(object sender, EventArgs e)
      {
         // Only sets the flag; the re-read happens on a later tick, so a burst of registry changes
         // still leads to one run at a time.
         needUpdate=true;
      }

      /// <summary>
      /// Executes when the a change to Language has occurred in Control Panel
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void OnPreferenceChanging(object sender, UserPreferenceChangingEventArgs e)
      {
         // Only locale changes trigger a re-read. That run fetches language and country again in
         // initFiltersAndFeeds.
         if (e.Category == UserPreferenceCategory.Locale)
         {
            needUpdate=true;
         }
      }

      /// <summary>
      /// Removes from the orphan category every experience that also appears in another shown or
      /// hidden category. Only the orphan category is changed while the other categories are being
      /// enumerated, so those enumerations are not disturbed. createDefaultCategories, earlier in
      /// readAllFeeds, makes sure the orphan category exists.
      /// </summary>
      private void adoption()
      {
         // remove all experiences that have been "adopted" - e.g. appear in any category other
         // than orphans and new
         ECCategory cat = find(ECConstants.OrphanCategoryID);
         foreach (ECCategory tmpcat in shown_Categories)
         {
            if (!tmpcat.Equals(cat))
            {
               foreach (ECExperience exp in tmpcat.Experiences)
               {
                  if (cat.Contains(exp))
                  {
                     cat.Remove(exp);
                  }
               }
            }
         }
         foreach (ECCategory tmpcat in hidden_Categories)
         {
            if (!tmpcat.Equals(cat))
            {
               foreach (ECExperience exp in tmpcat.Experiences)
               {
                  if (cat.Contains(exp))
                  {
                     cat.Remove(exp);
                  }
               }
            }
         }
      }

      /// <summary>
      /// Moves experiences into and out of the New category based on the age of Effective. Example
      /// with a window of 14: an item that took effect 3 days ago has ts.Days 3, which is below 14,
      /// so it is added. At 20 days it is removed from New. If findguid then finds it in no other
      /// category, an activity goes to the orphan category and any other kind is left out of all
      /// categories.
      /// </summary>
      private void whatsNew()
      {
         // mark new category anything that's X days old as non-new
         ECCategory cat = find(ECConstants.NewCategoryID);
         ECCategory cat2 = find(ECConstants.OrphanCategoryID);
         // A snapshot copy, so adding to or removing from categories inside the loop does not
         // disturb this enumeration.
         Collection<ECExperience> experiences = getAllExperiences();
         TimeSpan ts;
         foreach (ECExperience exp in experiences)
         {
            DateTime effective = exp.Effective;
            // TimeSpan.Days truncates, so an age of 13 days 23 hours counts as 13.
            ts = ECUtil.Now().Subtract(exp.Effective);
            if (ts.Days<ECConstants.WhatsNewWindow)
            {
               if (!cat.Contains(exp))
               {
                  cat.Add(exp);
               }
            }
            else if (cat.Contains(exp))
            {
               cat.Remove(exp);
               // if app, drop orphan in
               ECExperience xp = findguid(exp.Guid);
               if (xp==null)
               {
                  // flip from activity to orphan
                  if (exp.Kind==ECExperience.ACTIVITY)
                  {
                     ECLogger.Log(String.Format("Removing old item '{0}' from what's new leaves orphan.",exp.Guid));
                     if (cat2!=null)
                     {
                        cat2.Add(exp);
                     }
                  }
                  else
                  {
                     ECLogger.Log(String.Format("Dropping old item '{0}'.",exp.Guid));
                  }
               }
            }
         }
      }

      /// <summary>
      /// Makes sure the orphan and New categories exist and are marked as keepers, because
      /// setKeepers(false) has just cleared their flags. New ones start hidden, with localized
      /// title and description and Unhideable set. cleanupShowHide shows them once they hold items.
      /// </summary>
      private void createDefaultCategories()
      {
         ECCategory cat = find(ECConstants.OrphanCategoryID);
         if (cat==null)
         {
            cat=new ECCategory(ECConstants.OrphanCategoryID);
            cat.Title=ECDataLocalizedResources.OrphanCategoryTitle;
            cat.Description=ECDataLocalizedResources.OrphanCategoryDescription;
            cat.IconUrl=null;
            cat.ImageUrl=null;
            cat.Unhideable=true;
            cat.Feed="default";
            cat.Keeper=true;
            AddHidden(cat);
         }
         else
         {
            cat.Keeper=true;
         }
         cat = find(ECConstants.NewCategoryID);
         if (cat==null)
         {
            cat=new ECCategory(ECConstants.NewCategoryID);
            cat.Title=ECDataLocalizedResources.NewCategoryTitle;
            cat.Description=ECDataLocalizedResources.NewCategoryDescription;
            cat.IconUrl=null;
            cat.ImageUrl=null;
            cat.Unhideable=true;
            cat.Feed="default";
            cat.Keeper=true;
            AddHidden(cat);
         }
         else
         {
            cat.Keeper=true;
         }
      }

      /// <summary>
      /// Sorts a copy using the categories' own comparison. If the order already matches, the
      /// collection is left untouched and no change notifications fire. Otherwise each category,
      /// taken in sorted order, is removed and appended. Example: [B, A, C] becomes [B, C, A] after
      /// A, [C, A, B] after B, and [A, B, C] after C.
      /// </summary>
      private void sortCategoryCollection(ref ObservableCollection<ECCategory> collection)
      {
         List<ECCategory> newCatList=null;
         newCatList=new List<ECCategory>(collection);
         newCatList.Sort();
         bool sortRequired=false;
         for (int k=0;k<newCatList.Count;k++)
         {
            if (!newCatList[k].Equals(collection[k]))
            {
               sortRequired=true;
               break;
            }
         }
         // if we get here without a mismatch, no sorting required
         if (!sortRequired)
         {
            return;
         }
         foreach (ECCategory cat in newCatList)
         {
            collection.Remove(cat);
            collection.Add(cat);
         }
      }

      private delegate void sortShown_delegate();
      /// <summary>
      /// Runs the sort on the Dispatcher thread. When called from the worker, Invoke blocks until
      /// the sort is done, and the property notification is raised on that thread too.
      /// </summary>
      private void sortShown()
      {
         // [STAThread] is required on client-consuming app, but not here
         // need this on another thread
         if (!CheckAccess())
         {
            this.Dispatcher.Invoke(DispatcherPriority.Background, new sortShown_delegate(sortShown));
            return;
         }
         sortCategoryCollection(ref shown_Categories);
         NotifyPropertyChanged("ShownCategories");
      }

      private delegate void sortHidden_delegate();
      private void sortHidden()
      {
         // [STAThread] is required on client-consuming app, but not here
         // need this on another thread
         if (!CheckAccess())
         {
            this.Dispatcher.Invoke(DispatcherPriority.Background, new sortHidden_delegate(sortHidden));
            return;
         }
         sortCategoryCollection(ref hidden_Categories);
         NotifyPropertyChanged("HiddenCategories");
      }

      /// <summary>
      /// Same technique as sortCategoryCollection, applied to the experiences inside one category.
      /// </summary>
      private void sortExperienceCollectionsHelper(ObservableCollection<ECExperience> exps)
      {
         List<ECExperience> newExpList=null;
         newExpList=new List<ECExperience>(exps);
         newExpList.Sort();
         bool sortRequired=false;
         for (int k=0;k<newExpList.Count;k++)
         {
            if (!newExpList[k].Equals(exps[k]))
            {
               sortRequired=true;
               break;
            }
         }
         // if we get here without a mismatch, no sorting required
         if (!sortRequired)
         {
            return;
         }
         foreach (ECExperience exp in newExpList)
         {
            exps.Remove(exp);
            exps.Add(exp);
         }
      }

      /// <summary>
      /// Sorts the experience list of each category in the given collection, in place.
      /// </summary>
      private void sortExperienceCollections(ref ObservableCollection<ECCategory> collection)
      {
         for (int k=0;k<collection.Count;k++)
         {
            sortExperienceCollectionsHelper(collection[k].Experiences);
         }
      }

      private delegate void sortShownExperiences_delegate();
      private void sortShownExperiences()
      {
         // [STAThread] is required on client-consuming app, but not here
         // need this on another thread
         if (!CheckAccess())
         {
            Dispatcher.Invoke(DispatcherPriority.Background, new sortShownExperiences_delegate(sortShownExperiences));
            return;
         }
         sortExperienceCollections(ref shown_Categories);
      }

      /// <summary>
      /// Sorts the shown categories, the experiences inside the shown categories, and the hidden
      /// categories. The experience lists of hidden categories are not reordered here.
      /// </summary>
      private void applySortingRules()
      {
         sortShown();
         sortShownExperiences();
         sortHidden();
      }

      /// <summary>
      /// Returns the index of the first category that cat does not compare greater than, so
      /// inserting there keeps a sorted collection sorted. Example: with categories comparing as 1,
      /// 3, 5 and cat as 4, the loop stops at index 2, before 5. A cat greater than every entry
      /// returns Count.
      /// </summary>
      private int findspot(ObservableCollection<ECCategory> col, ECCategory cat)
      {
         int k=0;
         while (k<col.Count && cat.CompareTo(col[k])>0)
         {
            k++;
         }
         return k;
      }

      private delegate void cleanupShowHide_delegate();
      /// <summary>
      /// Order of steps: drop non-keeper experiences, drop unusable categories (moving their
      /// orphaned activities), hide empty shown categories, hide the categories on the saved hidden
      /// list, then show hidden categories that have items and are not on that list. Because
      /// empties are hidden first, a category emptied during this run ends up hidden.
      /// </summary>
      private void cleanupShowHide()
      {
         // [STAThread] is required on client-consuming app, but not here
         // need this on another thread
         if (!CheckAccess())
         {
            this.Dispatcher.Invoke(DispatcherPriority.Background, new cleanupShowHide_delegate(cleanupShowHide));
            return;
         }
         cleanupShowHide_FalseKeeper(ref shown_Categories);
         cleanupShowHide_FalseKeeper(ref hidden_Categories);
         cleanupShowHide_NullTitleFalseKeeper(ref shown_Categories);
         cleanupShowHide_NullTitleFalseKeeper(ref hidden_Categories);
         cleanupShowHide_HideEmpty();
         cleanupShowHide_HideShown();
         cleanupShowHide_ShowHidden();
      }

      /// <summary>
      /// Experiences are collected first and removed afterwards, because removing from
      /// cat.Experiences while enumerating it would throw.
      /// </summary>
      private void cleanupShowHide_FalseKeeper(ref ObservableCollection<ECCategory> collection)
      {
         // if category has experiences with keeper==false, drop them
         foreach (ECCategory cat in collection)
         {
            Collection<ECExperience> deleted= new Collection<ECExperience>();
            foreach (ECExperience exp in cat.Experiences)
            {
               if (!exp.Keeper)
               {
                  ECLogger.Log(String.Format("Dropping experience '{0}', Keeper == false",exp.Guid));
                  deleted.Add(exp);
               }
            }
            foreach (ECExperience exp in deleted)
            {
               cat.Remove(exp);
            }
         }
      }



      private delegate void cleanupShowHide_ShowHidden_delegate();
      /// <summary>
      /// Showing is decided by the saved hidden list, not by why a category is hidden, so a
      /// category hidden only for being empty comes back once it has items. Ids are collected
      /// before show is called because show removes entries from hidden_Categories.
      /// </summary>
      private void cleanupShowHide_ShowHidden()
      {
         // [STAThread] is required on client-consuming app, but not here
         // need this on another thread
         if (!CheckAccess())
         {
            this.Dispatcher.Invoke(DispatcherPriority.Background, new cleanupShowHide_ShowHidden_delegate(cleanupShowHide_ShowHidden));
            return;
         }
         // show any hidden category which was not marked as hidden by user and isn't empty
         sortCategoryCollection(ref hidden_Categories);
         Collection<string> toshow= new Collection<string>();
         foreach (ECCategory cat in hidden_Categories)
         {
            if (!internalData.isHiddenCategory(cat.Id) && cat.Count>0)
            {
               ECLogger.Log(String.Format("Showing NonSelected Hidden category '{0}'",cat.Id));
               toshow.Add(cat.Id);
            }
         }
         foreach (string id in toshow)
         {
            show(id);
         }
      }

      private delegate void cleanupShowHide_HideShown_delegate();
      /// <summary>
      /// Applies the saved hidden choices to categories that are currently shown, except Unhideable
      /// ones. Ids are collected first because hide changes shown_Categories.
      /// </summary>
      private void cleanupShowHide_HideShown()
      {
         // [STAThread] is required on client-consuming app, but not here
         // need this on another thread
         if (!CheckAccess())
         {
            this.Dispatcher.Invoke(DispatcherPriority.Background, new cleanupShowHide_HideShown_delegate(cleanupShowHide_HideShown));
            return;
         }
         // hide any shown category which was marked as hidden by user and can be hidden
         Collection<string> tomove= new Collection<string>();
         foreach (ECCategory cat in shown_Categories)
         {
            if (!cat.Unhideable && internalData.isHiddenCategory(cat.Id))
            {
               ECLogger.Log(String.Format("Hiding Selected Shown category '{0}'",cat.Id));
               tomove.Add(cat.Id);
            }
         }
         foreach (string id in tomove)
         {
            hide(id);
         }
      }

      private delegate void cleanupShowHide_HideEmpty_delegate();
      /// <summary>
      /// These categories are empty when hidden, so hide does not add them to the saved hidden list
      /// and they can return once they have items.
      /// </summary>
      private void cleanupShowHide_HideEmpty()
      {
         // [STAThread] is required on client-consuming app, but not here
         // need this on another thread
         if (!CheckAccess())
         {
            this.Dispatcher.Invoke(DispatcherPriority.Background, new cleanupShowHide_HideEmpty_delegate(cleanupShowHide_HideEmpty));
            return;
         }
         // hide any shown category which is empty
         Collection<string> tomove= new Collection<string>();
         foreach (ECCategory cat in shown_Categories)
         {
            if (cat.Count==0)
            {
               ECLogger.Log(String.Format("Hiding category '{0}' because it is empty",cat.Id));
               tomove.Add(cat.Id);
            }
         }
         foreach (string id in tomove)
         {
            hide(id);
         }
      }

      /// <summary>
      /// Trims title and description, turning blank ones into null, then drops any category that
      /// lacks either one or was not marked as a keeper this run. Example: a title of "  " becomes
      /// null and the category is dropped. For each dropped category, findguid runs after the
      /// removal: an activity found nowhere else goes to the orphan category, and other kinds are
      /// left out of all categories.
      /// </summary>
      private void cleanupShowHide_NullTitleFalseKeeper(ref ObservableCollection<ECCategory> collection)
      {
         
         // if category has null title, no keeper, drop it
         Collection<ECCategory> deleted= new Collection<ECCategory>();
         foreach (ECCategory cat in collection)
         {
            if (cat.Title!=null)
            {
               cat.Title=cat.Title.Trim();
               if (cat.Title.Length==0)
               {
                  cat.Title=null;
               }
            }
            if (cat.Description!=null)
            {
               cat.Description=cat.Description.Trim();
               if (cat.Description.Length==0)
               {
                  cat.Description=null;
               }
            }
            if (cat.Description==null || cat.Title==null || !cat.Keeper)
            {
               if (cat.Title==null)
               {
                  ECLogger.Log(String.Format("Dropping category '{0}' because title is null or empty",cat.Id));
               }
               else if (cat.Description==null)
               {
                  ECLogger.Log(String.Format("Dropping category '{0}' because description is null or empty",cat.Id));
               }
               else if (!cat.Keeper)
               {
                  ECLogger.Log(String.Format("Dropping category '{0}', Keeper == false",cat.Id));
               }
               deleted.Add(cat);
            }
         }
         foreach (ECCategory cat in deleted)
         {
            collection.Remove(cat);
            // find all experiences in this category and move to orphan
            ECCategory orphan=find(ECConstants.OrphanCategoryID);
            foreach (ECExperience exp in cat.Experiences)
            {
               ECExperience test=findguid(exp.Guid);
               if (test==null)
               {
                  // flip from activity to orphan
                  if (exp.Kind==ECExperience.ACTIVITY)
                  {
                     ECLogger.Log(String.Format("Moving activity '{0}' to orphan category",exp.Guid));
                     if (orphan!=null)
                     {
                        orphan.Add(exp);
                     }
                  }
                  else
                  {
                     ECLogger.Log(String.Format("Dropping orphan experience '{0}'",exp.Guid));
                  }
               }
            }
         }
      }

      private delegate void removeARP_delegate(string guid);
      /// <summary>
      /// Takes the experience with this uninstall key out of every category, so a program that is
      /// gone or no longer qualifies stops being listed.
      /// </summary>
      private void removeARP(string guid)
      {
         // [STAThread] is required on client-consuming app, but not here
         // need this on another thread
         if (!CheckAccess())
         {
            Dispatcher.Invoke(DispatcherPriority.Background, new removeARP_delegate(removeARP), guid);
            return;
         }
         // in all categories
         foreach (ECCategory cat in shown_Categories)
         {
            ECExperience exp=cat.Find(guid);
            if (exp!=null)
            {
               cat.Remove(exp);
            }
         }
         foreach (ECCategory cat in hidden_Categories)
         {
            ECExperience exp=cat.Find(guid);
            if (exp!=null)
            {
               cat.Remove(exp);
            }
         }
      }

      /// <summary>
      /// Turns one Uninstall entry into an ACTIVITY experience and adds it to arpcat (the orphan
      /// category) if it is not already there. Each rejecting branch calls removeARP so a program
      /// listed earlier is withdrawn. Rejected entries: null key, child entries (ParentKeyName
      /// set), no name or no uninstall string, SystemComponent or NoRemove non-zero, and guids on
      /// the exclusion list.
      /// </summary>
      private void readArpHelper(ECCategory arpcat, RegistryKey uninstall, RegistryKey arpcache, string wuk)
      {
         if (uninstall==null)
         {
            removeARP(wuk);
            return;
         }
         ECSlowInfoCache cache=null;
         // SlowInfoCache is a binary value. ECSlowInfoCache supplies its Name and Size, which
         // become the icon hint and the default size below.
         if (arpcache != null && arpcache.GetValue("SlowInfoCache", null) != null)
         {
            cache=new ECSlowInfoCache(arpcache.GetValue("SlowInfoCache") as Byte[]);
         }
         string parent=uninstall.GetValue("ParentKeyName") as string;
         if (parent==null)
         {
            string displayName=uninstall.GetValue("DisplayName",null) as string;
            if (displayName==null)
            {
               displayName=uninstall.GetValue("ProductName",null) as string;
            }
            string uninstallString=uninstall.GetValue("UninstallString",null) as string;
            if (displayName!=null && uninstallString!=null)
            {
               Object obj = null;
               obj = uninstall.GetValue("SystemComponent");
               // Registry DWORDs come back boxed as integers, so ToString gives their decimal
               // text. Example: 1 becomes "1", which is non-zero, so the entry is skipped.
               if (obj != null && Int32.Parse(obj.ToString())!=0)
               {
                  // dump SystemComponents
                  ECLogger.Log(String.Format("ARP skipping '{0}', SystemComponent",wuk));
                  removeARP(wuk);
                  return;
               }
               obj = uninstall.GetValue("NoRemove");
               if (obj != null && Int32.Parse(obj.ToString())!=0)
               {
                  // dump NoRemove (includes ParentKeyName != nulls which aren't systemcomponents)
                  ECLogger.Log(String.Format("ARP skipping '{0}', NoRemove",wuk));
                  removeARP(wuk);
                  return;
               }
               string uninstallIconPath = cache==null?null:cache.Name;
               // When the cached name is just the uninstall command, bare or in quotes, it is not
               // used as an icon hint. findARPBitmap then falls back to the registry icon values
               // or the actions.
               if (uninstallString.Equals(uninstallIconPath) || uninstallString.Equals("\"" + uninstallIconPath + "\""))
               {
                  uninstallIconPath=null;
               }
               String guid=wuk;
               if (internalData!=null && internalData.isExcludedExperience(guid))
               {
                  ECLogger.Log(String.Format("ARP skipping '{0}', exclusion list",wuk));
                  removeARP(wuk);
                  return;
               }
               // Reuses the experience already present in some category, so data set on it by
               // feeds in earlier runs stays on the same object while the registry values below
               // refresh it.
               ECExperience exp=findguid(guid);
               if (exp==null)
               {
                  exp=new ECExperience(guid);
               }
               exp.Keeper=true;
               // currenturl is null during readARP; it holds the feed URL when this is reached
               // through readOneARP from an activity item.
               exp.Feed=currenturl;
               exp.Title=displayName;
               exp.Kind=ECExperience.ACTIVITY;
               // setup some helpful default info
               string publisher=uninstall.GetValue("Publisher",null) as string;
               if (publisher!=null)
               {
                  exp.Publisher=publisher;
                  exp.Description=publisher;
               }
               string displayVersion=uninstall.GetValue("DisplayVersion",null) as string;
               if (displayVersion!=null)
               {
                  exp.Version=displayVersion;
               }
               if (cache!=null)
               {
                  exp.Size=cache.Size;
               }
               // EstimatedSize, when present, replaces the size taken from SlowInfoCache.
               Object obj2 = uninstall.GetValue("EstimatedSize");
               if (obj2 != null)
               {
                  exp.Size=Int32.Parse(obj2.ToString());
               }
               exp.Clear();
               if (uninstallIconPath!=null)
               {
                  exp.IconHint=uninstallIconPath;
               }
               // modify
               publisher=uninstall.GetValue("ModifyPath",null) as string;
               if (publisher!=null)
               {
                  exp.Add(new ECAction(null,publisher,ECAction.ActionKind.Modify));
               }
               // online help url
               publisher=uninstall.GetValue("URLInfoAbout",null) as string;
               string urlInfoText = "";
               if (publisher!=null && publisher.Length!=0)
               {
                  urlInfoText = publisher;
                  exp.Add(new ECAction(null, publisher, ECAction.ActionKind.BestLink));
               }

               //preview descriptive helper data
               if (ECUtil.getPreviewDescription())
               {
                  string dupstring = "";
                  dupstring+="WUK: "+wuk;
                  if (urlInfoText != null && urlInfoText.Length!=0) 
                  {                     
                     dupstring+="\nHelpURL: "+urlInfoText;
                  }
                  if (uninstallIconPath != null && uninstallIconPath.Length != 0)
                  {
                     dupstring+="\nLAUNCH: "+uninstallIconPath;
                  }
                  exp.Description+="\n\n"+dupstring;
                  dupstring = dupstring.Replace("\n", "^");
                  ECLogger.Log(String.Format("Preview Prog ^'{0}'^{1}", exp.Title, dupstring));
               }

               // always add remove
               exp.Add(new ECAction(null,uninstallString,ECAction.ActionKind.Remove));
               // Contains keeps the same experience from being added twice when readARP and
               // readOneARP both reach it in one run.
               if (!arpcat.Contains(exp))
               {
                  arpcat.Add(exp);
               }
            }
            else
            {
               ECLogger.Log(String.Format("ARP skipping '{0}', no DisplayName or no UninstallString",wuk));
               removeARP(wuk);
            }
         }
         else
         {
            ECLogger.Log(String.Format("ARP skipping '{0}', has parent",wuk));
            removeARP(wuk);
         }
      }

      /// <summary>
      /// Walks every uninstall key name from ECARPReg.allwuks and stores the list in
      /// currentWUKList. Each key that opens is passed to readArpHelper with the orphan category as
      /// target, and both registry keys are closed here after the helper returns.
      /// </summary>
      private void readARP()
      {
         ECCategory cat=find(ECConstants.OrphanCategoryID);
         currentWUKList=ECARPReg.allwuks();
         foreach (string wuk in currentWUKList)
         {
            RegistryKey uninstall=ECARPReg.regfromwuk(wuk);
            if (uninstall!=null)
            {
               RegistryKey arpcache=ECARPReg.arpcachefromwuk(wuk);
               readArpHelper(cat,uninstall,arpcache,wuk);
               uninstall.Close();
               if (arpcache!=null)
               {
                  // close it up
                  arpcache.Close();
               }
            }
            else
            {
               ECLogger.Log(String.Format("Unable to open wuk '{0}'",wuk));
            }
         }
      }

      /// <summary>
      /// Does what one iteration of readARP does, for a single key. It returns the experience found
      /// by findguid afterwards, which is null when the key cannot be opened or readArpHelper
      /// rejected it.
      /// </summary>
      private ECExperience readOneARP(string wuk)
      {
         ECCategory cat=find(ECConstants.OrphanCategoryID);
         RegistryKey uninstall=ECARPReg.regfromwuk(wuk);
         RegistryKey arpcache=ECARPReg.arpcachefromwuk(wuk);
         if (uninstall==null)
         {
            ECLogger.Log(String.Format("Unable to open wuk '{0}'",wuk));
            return null;
         }
         readArpHelper(cat,uninstall,arpcache,wuk);
         uninstall.Close();
         if (arpcache!=null)
         {
            // close it up
            arpcache.Close();
         }
         return findguid(wuk);
      }

      private delegate Collection<ECExperience> getAllExperiences_delegate();
      /// <summary>
      /// Each experience appears once, in shown-then-hidden order, even if it belongs to several
      /// categories. When called from the worker, the work runs on the Dispatcher and the result
      /// comes back as the return value of Invoke.
      /// </summary>
      private Collection<ECExperience> getAllExperiences()
      {
         Collection<ECExperience> exps = null;
         if (!CheckAccess())
         {
            exps = Dispatcher.Invoke(DispatcherPriority.Background, new getAllExperiences_delegate(getAllExperiences)) as Collection<ECExperience>;
            return exps;
         }
         exps = new Collection<ECExperience>();
         foreach (ECCategory cat in shown_Categories)
         {
            foreach (ECExperience exp in cat.Experiences)
            {
               if (!exps.Contains(exp))
               {
                  exps.Add(exp);
               }
            }
         }
         foreach (ECCategory cat in hidden_Categories)
         {
            foreach (ECExperience exp in cat.Experiences)
            {
               if (!exps.Contains(exp))
               {
                  exps.Add(exp);
               }
            }
         }
         return exps;
      }

      /// <summary>
      /// Drains the ECPendingFetch queue, one DoOne call per item, until Remaining reports zero.
      /// </summary>
      private void doPendingFetch()
      {
         while (ECPendingFetch.Remaining()!=0)
         {
            ECPendingFetch.DoOne();
         }
      }

      /// <summary>
      /// Runs after the feeds, so only experiences that survived the run are considered, and among
      /// them only ACTIVITY ones. name2icon is looked up by exp.Title below.
      /// </summary>
      private void findARPBitmaps()
      {
         // get the DisplayIcon from the ARP
         // get the various ProductIcons for MSI based installs
         Hashtable name2icon=ECUtil.getMSIIconHashtable();
         Collection<ECExperience> exps=getAllExperiences();
         foreach (ECExperience exp in exps)
         {
            if (exp.Kind==ECExperience.ACTIVITY)
            {
               findARPBitmap(name2icon,exp);
            }
         }
      }

      /// <summary>
      /// The command-line candidate is the IconHint if there is one, otherwise the parameter of the
      /// first Launch or Remove action, with environment variables expanded. Nothing is done for an
      /// experience that already has an IconBitmap, so each experience object gets its icon only
      /// once.
      /// </summary>
      private void findARPBitmap(Hashtable name2icon, ECExperience exp)
      {
         RegistryKey uninstall=ECARPReg.regfromwuk(exp.Guid);
         string arg=null;
         if (exp.IconHint!=null)
         {
            arg=exp.IconHint;
         }
         else
         {
            foreach (ECAction action in exp.Actions)
            {
               if (action.Kind==ECAction.ActionKind.Launch ||
                  action.Kind==ECAction.ActionKind.Remove)
               {
                  arg=action.Parameter;
                  break;
               }
            }
         }
         if (arg!=null)
         {
            arg=Environment.ExpandEnvironmentVariables(arg);
         }
         if (exp.IconBitmap==null)
         {
            // try simple icon from regkey
            string arpicon=null;
            if (uninstall!=null)
            {
               arpicon=uninstall.GetValue("DisplayIcon",null) as string;
               if (arpicon==null)
               {
                  // known source of this key for mcafee, jun 2009
                  arpicon=uninstall.GetValue("ProductIcon",null) as string;
               }
            }
            // try MSI icon name by DisplayName
            string msiicon=name2icon[exp.Title] as string;
            // try to extract icon from command line
            string intuninstallicon=arg;
                        // Icon sources in order of preference: registry DisplayIcon or
                        // ProductIcon, then the MSI icon for the title, then an executable found
                        // in the command line. Each later source is tried only while IconBitmap is
                        // still null.
                        if (arpicon!=null && exp.IconBitmap==null)
            {
               exp.IconBitmap=obtainImageDisplayIcon(arpicon);
            }
            if (msiicon!=null && exp.IconBitmap==null)
            {
               exp.IconBitmap=obtainImageDisplayIcon(msiicon);
            }
            if (intuninstallicon!=null && exp.IconBitmap==null)
            {
               exp.IconBitmap=obtainImagePathIcon(intuninstallicon);
            }
         }
         if (uninstall!=null)
         {
            uninstall.Close();
         }
      }

      /// <summary>
      /// Gets the feed from the network or the local cache, parses it, and passes each top-level
      /// rss element to readRSS. It returns true once parsing succeeds, even if no rss element is
      /// found. It returns false only when no stream could be obtained.
      /// </summary>
      private bool readXML(String url)
      {
         XmlDocument feed=new XmlDocument();
         // need to read as an XML fragment in case multiple roots
         // and need to completely override settings to avoid
         // security analysis warnings
         XmlReaderSettings xrsfeed=new XmlReaderSettings();
         // Fragment conformance lets the document have several top-level nodes; ProhibitDtd makes
         // any DOCTYPE throw during Load.
         xrsfeed.ConformanceLevel=ConformanceLevel.Fragment;
         xrsfeed.ValidationType=ValidationType.None;
         xrsfeed.ValidationFlags=System.Xml.Schema.XmlSchemaValidationFlags.None;
         xrsfeed.ProhibitDtd=true;

         // Initialize namespace context pointing into the xml feed
         XmlNamespaceManager mgr=new XmlNamespaceManager(feed.NameTable);
         mgr.AddNamespace("hpec","http://feeds.example/ns/ExpCenter.htm");
         mgr.AddNamespace("hpswc","http://components.vendor.example/feeds/ww/ns/SWComponent.htm");
         // Stored in the shared Nsmgr field, which the XPath lookups use while this feed's items
         // are read.
         Nsmgr=mgr;

         Stream stream=getCachedStreamWithTTL(url);
         if (stream==null)
         {
            ECLogger.Log("Bailing on null stream");
            return false;
         }
         // Both the stream and the reader are disposed as soon as Load has built the document.
         using (stream)
         using (XmlReader rss=XmlReader.Create(stream,xrsfeed))
         {
            feed.Load(rss);
         }
         XmlNodeList nodes1=feed.ChildNodes;
         for (int k1=0;k1<nodes1.Count;k1++)
         {
            XmlNode node=nodes1[k1];
            // only allow a few specific types of documents
            if (node.Name!=null)
            {
               if (node.Name.Equals("rss"))
               {
                  readRSS(node);
               }
            }
         }
         return true;
      }

      /// <summary>
      /// Only channel children of the rss element are read; other children are ignored.
      /// </summary>
      private void readRSS(XmlNode feed)
      {
         XmlNodeList nodes1=feed.ChildNodes;
         for (int k1=0;k1<nodes1.Count;k1++)
         {
            XmlNode node=nodes1[k1];
            // only allow a few specific types of documents
            if (node.Name!=null)
            {
               if (node.Name.Equals("channel"))
               {
                  readRSSChannel(node);
               }
            }
         }
      }

      /// <summary>
      /// The TTL is in minutes and is raised to at least ECConstants.MinimumTTL. Example: ttl 90
      /// gives a reload time 1 hour 30 minutes from now. A stored reload time still in the future
      /// is kept, so reading a cached copy before then does not push it later. In both cases
      /// nextUpdate is pulled forward to the time that applies.
      /// </summary>
      private void readRSSChannel(XmlNode feed)
      {
         // handle individual TTLs (in minutes)
         string ttlness=readRSSItemValue(feed,"ttl");
         if (ttlness!=null)
         {
            ECLogger.Log(String.Format("got TTL of {0}",ttlness));
            // Int32.Parse throws on non-numeric text. That exception ends this feed's read,
            // readAllFeeds logs it, and readAllFeeds then tries the alternate URL.
            int minutes=Int32.Parse(ttlness);
            if (minutes<ECConstants.MinimumTTL)
            {
               minutes=ECConstants.MinimumTTL;
               ECLogger.Log(String.Format("setting TTL to hard minimum of {0}",ttlness));
            }
            TimeSpan howlong=new TimeSpan(0,minutes,0);
            DateTime exptime=ECUtil.Now()+howlong;
            DateTime reptime=internalData.getUrlReloadTime(currenturl);
            if (ECUtil.Now().CompareTo(reptime)>0)
            {
               // Not already non-expired TTL, so use and adjust
               internalData.addUrlReloadTime(currenturl,exptime);
               adjustNextUpdate(exptime);
            }
            else
            {
               // Use what we already had, but adjust
               adjustNextUpdate(reptime);
            }
         }

         XmlNodeList nodes1 = feed.ChildNodes;
         int itemCount=0;
         for (int k1=0;k1<nodes1.Count;k1++)
         {
            XmlNode node=nodes1[k1];
            // only allow a few specific types of documents
            if (node.Name!=null)
            {
               if (node.Name.Equals("item"))
               {
                  // Each item is guarded separately, so one bad item does not stop the rest of the
                  // channel. itemCount is the item's position and appears only in the log.
                  try
                  {
                     readRSSItem(node);
                  }
                  catch (Exception e)
                  {
                     // get at the really kind message we may have embedded
                     while (e.InnerException!=null)
                     {
                        e=e.InnerException;
                     }
                     ECLogger.Log(String.Format("Caught exception while trying to load '{0}' item '{1}':{2}",currenturl,itemCount,e.Message));
                     ECLogger.Log(0,LogSource,e.Message,e);
                  }
                  itemCount++;
               }
            }
         }
      }

      /// <summary>
      /// Finds the name case-insensitively, then reads the value through readRSSItemValue, which
      /// compares names exactly and takes the first exact match. allowEmpty lets a bare marker
      /// element count, as hpec:iscategory does.
      /// </summary>
      private bool containsRSSItemNode(XmlNode feed, string name, bool allowEmpty)
      {
         for (int k=0;k<feed.ChildNodes.Count;k++)
         {
            if (name.ToLower().Equals(feed.ChildNodes[k].Name.ToLower()))
            {
               string value=readRSSItemValue(feed,feed.ChildNodes[k].Name);
               if (allowEmpty || (value!=null && value.Length!=0))
               {
                  return true;
               }
            }
         }
         return false;
      }

      /// <summary>
      /// Button text in order of priority: the link's own button attribute, then the item's
      /// hpec:actionText, otherwise null.
      /// </summary>
      private string readRSSItemBestLinkButtonText(XmlNode feed, XmlNode bestlink)
      {
         string buttontext=readRSSItemAttribValue(bestlink,"button");
         string default_button_text=null;
         // if not specified, look for hpec:actionText element
         XmlNode acttext=feed.SelectSingleNode("hpec:actionText",Nsmgr);
         if (acttext!=null && acttext.InnerText.Length>0)
         {
            default_button_text=acttext.InnerText;
         }
         // if still not found, use default not exsisting
         if (buttontext==null)
         {
            if (default_button_text!=null)
            {
               buttontext=default_button_text;
            }
         }
         return buttontext;
      }

      /// <summary>
      /// Returns true when any hpswc:windowsUninstallKey of the item whose text equals wuk exactly
      /// has omit set to "true". Both comparisons are case-sensitive.
      /// </summary>
      private bool checkIfWUKOmitAttribute(XmlNode feed, string wuk)
      {
         bool wukOmitFlag = false;
         // get wuks
         XmlNodeList wukInfoList = feed.SelectNodes("hpswc:windowsUninstallKey",Nsmgr);

         foreach (XmlNode wukInfo in wukInfoList)
         {
            if (wukInfo != null && wukInfo.InnerText.Equals(wuk))
            {
               // see if there is omit attribute
               string isOmit = readRSSItemAttribValue(wukInfo,"omit");
               if (isOmit != null && isOmit.Equals("true"))
               {
                  wukOmitFlag = true;
                  // Stop at first find so caller doesn't have to worry about multiple wuks in feed
                  break;
               }
            }
         }
         return wukOmitFlag;
      }

      /// <summary>
      /// Starts with the first plain link; the first hpec:link whose targeting attributes all match
      /// replaces it. Each of gbu, brand, retailer, release and model, when present, is split on
      /// ECConstants.DelimiterSplit and must contain the current value exactly. An absent attribute
      /// places no limit. Example: a gbu list holding "a" and "b" passes when the current gbu is
      /// "b".
      /// </summary>
      private XmlNode readRSSItemBestLink(XmlNode feed)
      {
         int k;
         XmlNode bestlink=null;
         // first look for a universal default link
         for (k=0;k<feed.ChildNodes.Count;k++)
         {
            if (feed.ChildNodes[k].Name.Equals("link"))
            {
               bestlink=feed.ChildNodes[k];
               break;
            }
         }
         for (k=0;k<feed.ChildNodes.Count;k++)
         {
            if (feed.ChildNodes[k].Name.Equals("hpec:link"))
            {
               string tmp=readRSSItemAttribValue(feed.ChildNodes[k],"gbu");
               if (tmp!=null)
               {
                  List<string> gbus=new List<string>(tmp.Split(ECConstants.DelimiterSplit));
                  if (!gbus.Contains(gbu))
                  {
                     // mismatch - go to next node
                     continue;
                  }
               }
               tmp=readRSSItemAttribValue(feed.ChildNodes[k],"brand");
               if (tmp!=null)
               {
                  List<string> brands=new List<string>(tmp.Split(ECConstants.DelimiterSplit));
                  if (!brands.Contains(brand))
                  {
                     // mismatch - go to next node
                     continue;
                  }
               }
               tmp=readRSSItemAttribValue(feed.ChildNodes[k],"retailer");
               if (tmp!=null)
               {
                  List<string> retailers=new List<string>(tmp.Split(ECConstants.DelimiterSplit));
                  if (!retailers.Contains(retailer))
                  {
                     // mismatch - go to next node
                     continue;
                  }
               }
               tmp=readRSSItemAttribValue(feed.ChildNodes[k],"release");
               if (tmp!=null)
               {
                  List<string> releases=new List<string>(tmp.Split(ECConstants.DelimiterSplit));
                  if (!releases.Contains(release))
                  {
                     // mismatch - go to next node
                     continue;
                  }
               }
               tmp=readRSSItemAttribValue(feed.ChildNodes[k],"model");
               if (tmp!=null)
               {
                  List<string> models=new List<string>(tmp.Split(ECConstants.DelimiterSplit));
                  if (!models.Contains(model))
                  {
                     // mismatch - go to next node
                     continue;
                  }
               }
               // if we get to here, it's a good match even if some dims unconstrained
               bestlink=feed.ChildNodes[k];
               break;
            }
         }
         return bestlink;
      }

      /// <summary>
      /// Names are compared with XmlNode.Name, the qualified name as written in the feed, so
      /// "hpec:ranking" matches only when the feed uses that exact prefix. The XPath lookups, by
      /// contrast, go through Nsmgr. Returns the first match's InnerText, or null.
      /// </summary>
      private string readRSSItemValue(XmlNode feed, string name)
      {
         for (int k=0;k<feed.ChildNodes.Count;k++)
         {
            if (name.Equals(feed.ChildNodes[k].Name))
            {
               return feed.ChildNodes[k].InnerText;
            }
         }
         return null;
      }

      /// <summary>
      /// The text of every child with this exact name, in document order; an empty collection when
      /// there are none.
      /// </summary>
      private Collection<string> readRSSItemValues(XmlNode feed, string name)
      {
         Collection<string> values = new Collection<string>();
         for (int k=0;k<feed.ChildNodes.Count;k++)
         {
            if (name.Equals(feed.ChildNodes[k].Name))
            {
               values.Add(feed.ChildNodes[k].InnerText);
            }
         }
         return values;
      }

      /// <summary>
      /// InnerXml keeps the child markup, which the software filter receives intact.
      /// </summary>
      private string readRSSItemXml(XmlNode feed, string name)
      {
         for (int k=0;k<feed.ChildNodes.Count;k++)
         {
            if (name.Equals(feed.ChildNodes[k].Name))
            {
               return feed.ChildNodes[k].InnerXml;
            }
         }
         return null;
      }

      /// <summary>
      /// Joins the text of every child with this exact name using ECConstants.DelimiterString.
      /// Example: two category children "a" and "b" give "a", the delimiter, "b". Returns "" rather
      /// than null when there are none.
      /// </summary>
      private string readRSSItemCSV(XmlNode feed, string name)
      {
         int k;
         string total="";
         for (k=0;k<feed.ChildNodes.Count;k++)
         {
            if (feed.ChildNodes[k].Name.Equals(name))
            {
               if (total.Length==0)
               {
                  total=feed.ChildNodes[k].InnerText;
               }
               else
               {
                  total+=ECConstants.DelimiterString+feed.ChildNodes[k].InnerText;
               }
            }
         }
         return total;
      }

      /// <summary>
      /// Matches the attribute name exactly and case-sensitively; returns null when the attribute
      /// is absent.
      /// </summary>
      private string readRSSItemAttribValue(XmlNode node, string attrib)
      {
         for (int k=0;k<node.Attributes.Count;k++)
         {
            if (attrib.Equals(node.Attributes[k].Name))
            {
               return node.Attributes[k].Value;
            }
         }
         return null;
      }

      /// <summary>
      /// This overload and the two after it wrap single strings into one-element arrays for the
      /// general form below.
      /// </summary>
      private string readRSSItemAttribValue(XmlNode feed, string name, string attrib)
      {
         string [] names;
         string [] attribs;
         names=new string [] {name};
         attribs=new string[] {attrib};
         return readRSSItemAttribValue(feed,names,attribs);
      }

      private string readRSSItemAttribValue(XmlNode feed, string name, string [] attribs)
      {
         string[] names;
         names=new string [] {name};
         return readRSSItemAttribValue(feed,names,attribs);
      }

      private string readRSSItemAttribValue(XmlNode feed, string[] names, string attrib)
      {
         string[] attribs;
         attribs=new string [] {attrib};
         return readRSSItemAttribValue(feed,names,attribs);
      }

      /// <summary>
      /// Tries names in order, and for each name the attributes in order. The search returns at the
      /// first child whose name matches, giving that child's value for the attribute being tried.
      /// </summary>
      private string readRSSItemAttribValue(XmlNode feed, string[] names, string[] attribs)
      {
         foreach (string name in names)
         {
            foreach (string attrib in attribs)
            {
               for (int k=0;k<feed.ChildNodes.Count;k++)
               {
                  if (name.Equals(feed.ChildNodes[k].Name))
                  {
                     return readRSSItemAttribValue(feed.ChildNodes[k],attrib);
                  }
               }
            }
         }
         return null;
      }

      /// <summary>
      /// Allow-list filter. It gathers the item's values for the given node names into one
      /// delimited list; a missing list or a null value means no filtering. Otherwise the item is
      /// excluded unless the list contains value, compared trimmed and case-insensitively. Example:
      /// hpec:lang "en" and "FR" with language "fr" keeps the item; with language "de" it is
      /// excluded.
      /// </summary>
      private bool excludeOnCSV(XmlNode feed, string[] nodeNames, string value, string guid)
      {
         // any failure to assert a violation means no filtering
         if (value==null || nodeNames==null)
         {
            return false;
         }
         string nodeAggregateValue=null;
         foreach (string nodeName in nodeNames)
         {
            string nodeValue=readRSSItemCSV(feed,nodeName);
            if (nodeValue!=null && nodeValue.Length!=0)
            {
               if (nodeAggregateValue==null)
               {
                  nodeAggregateValue=nodeValue;
               }
               else
               {
                  nodeAggregateValue+=ECConstants.DelimiterString+nodeValue;
               }
            }
         }
         if (nodeAggregateValue==null || nodeAggregateValue.Length==0) 
         {
            return false;
         }
         string [] assertedValues=nodeAggregateValue.Split(ECConstants.DelimiterSplit);
         foreach (string assertedValue in assertedValues)
         {
            if (assertedValue.Trim().ToLower().Equals(value.Trim().ToLower()))
            {
               return false;
            }
         }
         ECLogger.Log(String.Format("Filtering '{0}' because '{1}'='{2}' does not contain '{3}'",
            guid, String.Join(" " ,nodeNames), nodeAggregateValue, value));
         return true;
      }

      /// <returns>true if value is inside the feed node found by nodeNames</returns>
      private bool excludeOnAllBut(XmlNode feed, string[] nodeNames, string value, string guid)
      {
         // any failure to assert a violation means no filtering
         if (value==null || nodeNames==null)
         {
            return false;
         }
         string nodevalue=null;
         foreach (string nodeName in nodeNames)
         {
            string nodeValue=readRSSItemCSV(feed,nodeName);
            if (nodeValue != null && nodeValue.Length != 0)
            {
               if (nodevalue==null)
               {
                  nodevalue=nodeValue;
               }
               else
               {
                  nodevalue+=ECConstants.DelimiterString+nodeValue;
               }
            }
         }
         if (nodevalue==null || nodevalue.Length==0) 
         {
            return false;
         }
         string [] values=nodevalue.Split(ECConstants.DelimiterSplit);
         bool assertsMatch=false;
         for (int child=0;child<values.Length;child++)
         {
            if (values[child].Trim().ToLower().Equals(value.Trim().ToLower()))
            {
               assertsMatch=true;
            }
         }
         if (!assertsMatch)
         {
            return false;
         }
         ECLogger.Log(String.Format("Filtering '{0}' because '{1}'='{2}' contains '{3}'",
            guid, String.Join(" " ,nodeNames), nodevalue, value));
         return true;
      }

      /// <summary>
      /// Dispatches on marker elements. hpec:iscategory, even empty, means a category definition. A
      /// non-empty windowsUninstallKey means an installed-program item. A non-empty isRegFeedEntry
      /// is ignored. Anything else is an opportunity.
      /// </summary>
      private void readRSSItem(XmlNode feed)
      {
         if (containsRSSItemNode(feed,"hpec:iscategory",true))
         {
            readRSSItem_Category(feed);
         }
         else if (containsRSSItemNode(feed,"hpswc:windowsUninstallKey",false))
         {
            readRSSItem_Activity(feed);
         }
         else if (containsRSSItemNode(feed,"hpec:isRegFeedEntry",false))
         {
         }
         else
         {
            readRSSItem_Opportunity(feed);
         }
      }

      /// <summary>
      /// Items need a guid. An existing experience with that guid is updated in place, keeping its
      /// category memberships; Kind is set to OPPORTUNITY only when the experience is created. The
      /// filters run before Keeper is set, so a filtered item keeps Keeper false from setKeepers
      /// and cleanup drops it.
      /// </summary>
      private void readRSSItem_Opportunity(XmlNode feed)
      {
         string tmpguid=null;
         string categories=readRSSItemCSV(feed,"category");
         tmpguid=readRSSItemValue(feed,"guid");
         if (tmpguid!=null)
         {
            ECExperience exp=findguid(tmpguid);
            if (exp==null)
            {
               exp=new ECExperience(tmpguid);
               exp.Kind=ECExperience.OPPORTUNITY;
            }

            // if known valid guids exist for this experience, filter
            if (internalData!=null && internalData.isExcludedExperience(exp.Guid))
            {
               ECLogger.Log(String.Format("Filtering '{0}' based on exclusion list",exp.Guid));
               return;
            }
            // filters
            if (!meetsCommonCriteria(feed,exp.Guid))
            {
               return;
            }
            // This exclusion is permanent. remove with updateExclude true adds the guid to the
            // saved exclusion list, so the isExcludedExperience check above skips the item on
            // every later run.
            Collection<string> wuks=readRSSItemValues(feed,"hpswc:excludeOnInstall");
            foreach (string excludedWuk in wuks)
            {
               foreach (string wuk in currentWUKList)
               {
                  if (wuk.ToLower().Equals(excludedWuk.ToLower()))
                  {
                     // yep, remove it from everywhere
                     remove(exp.Guid,true);
                     ECLogger.Log(String.Format("Filtering '{0}' based on presence of wuk {1}",exp.Guid,excludedWuk));
                     return;
                  }
               }
            }

            if (!inDateRange(feed,exp))
            {
               return;
            }

            // no other attribs - set keeper so we know we got it
            exp.Keeper=true;
            exp.Feed=currenturl;

            // get title
            tmpguid=readRSSItemValue(feed,"title");
            if (tmpguid!=null && tmpguid.Length!=0)
            {
               exp.Title=tmpguid;
            }

            // get description
            tmpguid=readRSSItemValue(feed,"description");
            if (tmpguid!=null && tmpguid.Length!=0)
            {
               exp.Description=tmpguid;
            }

            // get ranking
            tmpguid=readRSSItemValue(feed,"hpec:ranking");
            if (tmpguid!=null && tmpguid.Length!=0)
            {
               // A non-numeric ranking throws; the exception ends this item and readRSSChannel
               // logs it.
               exp.Ranking=Int32.Parse(tmpguid);
            }

            // get icon
            tmpguid=readRSSItemAttribValue(feed,"hpec:icon",new String [] {"url","href"});
            if (tmpguid!=null && tmpguid.Length!=0)
            {
               exp.IconUrl=tmpguid;
            }
            else
            {
               // try enclosure
               tmpguid=readRSSItemAttribValue(feed,"enclosure","url");
               if (tmpguid!=null && tmpguid.Length!=0)
               {
                  exp.IconUrl=tmpguid;
               }
            }

            // decorate
            exp.IsNewItem = inNewDateRange(feed, exp);

            // get banner
            tmpguid=readRSSItemAttribValue(feed,"hpec:banner",new String [] {"url","href"});
            if (tmpguid!=null && tmpguid.Length!=0)
            {
               exp.ImageUrl=tmpguid;
               exp.ImageAltText=readRSSItemValue(feed,"hpec:banner");
               exp.ImageMime=readRSSItemAttribValue(feed,"hpec:banner","type");
               int tmpheight=0;
               // TryParse leaves 0 when the attribute is missing or not a number, so unknown
               // dimensions become 0.
               Int32.TryParse(readRSSItemAttribValue(feed,"hpec:banner","height"),out tmpheight);
               exp.ImageHeight=tmpheight;
               tmpheight=0;
               Int32.TryParse(readRSSItemAttribValue(feed,"hpec:banner","width"),out tmpheight);
               exp.ImageWidth=tmpheight;
            }

            // Actions are rebuilt from the feed after Clear on every run.
            exp.Clear();
            // get install
            string tmplaunch=readRSSItemValue(feed,"hpswc:launch");
            string tmpinstall=readRSSItemValue(feed,"hpswc:install");
            // A launch or install command turns the item into an ACTIVITY, which also makes
            // findARPBitmaps look for an icon for it.
            if (tmplaunch!=null || tmpinstall!=null)
            {
               exp.Kind=ECExperience.ACTIVITY;
               string launchButton=readRSSItemAttribValue(feed,"hpswc:launch","button");
               string installButton=readRSSItemAttribValue(feed,"hpswc:install","button");
               if (tmplaunch!=null)
               {
                  exp.Add(new ECAction(launchButton,tmplaunch,ECAction.ActionKind.Launch));
               }
               if (tmpinstall!=null)
               {
                  exp.Add(new ECAction(installButton,tmpinstall,ECAction.ActionKind.Install));
               }
            }

            // get best link
            // default best link from <link> element, overriden by <hpec:link> element, overriden if matching
            XmlNode bestlink=readRSSItemBestLink(feed);
            string tmplinkurl="";
            if (bestlink!=null)
            {
               tmpguid=bestlink.InnerText;
               // Links that start with the redirect host get the targeting parameters appended;
               // other links stay as they are.
               tmplinkurl=redirectionDecoration(tmpguid);
               string buttontext = readRSSItemBestLinkButtonText(feed,bestlink);
               exp.Add(new ECAction(buttontext,tmplinkurl,ECAction.ActionKind.BestLink));
            }

            // get preview
            tmpguid=readRSSItemAttribValue(feed,"hpec:media",new String [] {"url","href"});
            string tmpmediaurl="";
            if (tmpguid!=null && tmpguid.Length!=0)
            {
               string buttonText=readRSSItemAttribValue(feed,"hpec:media","button");              
               string mediaType=readRSSItemAttribValue(feed,"hpec:media","type");
               tmpmediaurl=tmpguid;
               exp.Add(new ECAction(buttonText,tmpguid,ECAction.ActionKind.Media,mediaType));
            }

            if (ECUtil.getPreviewDescription())
            {
               string dupstring = "";
               dupstring+="GUID: "+exp.Guid;              
               dupstring+="\nRANK: "+exp.Ranking;               
               dupstring+="\nFEED: "+currenturl;
               if (tmplinkurl.Length != 0)
               {
                  dupstring+="\nLINK: "+tmplinkurl;
               }
               if (exp.IconUrl != null && exp.IconUrl.Length!=0)
               {
                  dupstring+="\nICON: "+exp.IconUrl;
               }
               if (tmpmediaurl.Length != 0)
               {
                  dupstring+="\nMEDIA: "+tmpmediaurl;
               }
               if (tmplaunch != null && tmplaunch.Length != 0)
               {
                  dupstring+="\nLAUNCH: "+tmplaunch;
               }
               string sourceurl="";
               tmpguid=readRSSItemAttribValue(feed,"source","url");
               if (tmpguid!=null && tmpguid.Length!=0)
               {
                  sourceurl=tmpguid;
                  dupstring+="\nSRCURL: "+sourceurl;
               }
               exp.Description+="\n\n"+dupstring;
               dupstring = dupstring.Replace("\n", "^");
               ECLogger.Log(String.Format("Preview Map ^'{0}'^{1}", exp.Title, dupstring));
            }

            tmpguid=readRSSItemValue(feed,"hpswc:remove");
            if (tmpguid!=null)
            {
               string removeButton=readRSSItemAttribValue(feed,"hpswc:remove","button");
               exp.Add(new ECAction(removeButton,tmpguid,ECAction.ActionKind.Remove));
            }
            else
            {
               // Without hpswc:remove, a None action carrying the guid takes the place of the
               // remove action.
               exp.Add(new ECAction(null,exp.Guid,ECAction.ActionKind.None));
            }
            // now update categories
            foreach (string iid in categories.Split(ECConstants.DelimiterSplit))
            {
               // A category created here gets no title or description from this item; those come
               // from category items, and cleanupShowHide drops categories that lack them.
               ECCategory cat=find(iid);
               if (cat==null)
               {
                  cat=new ECCategory(iid);
                  AddHidden(cat);
               }
               if (!cat.Contains(exp))
               {
                  cat.Add(exp);
               }
            }
         }
         else
         {
            ECLogger.Log(String.Format("Filtering item without GUID"));
         }
      }

      /// <summary>
      /// An item with no dates is in range. Dates are passed to adjustNextUpdate, so a run happens
      /// when the item starts or stops being valid. Example: an effective date of tomorrow pulls
      /// nextUpdate to tomorrow and removes the item today. On a failure, remove runs without
      /// exclusion and false is returned, but Effective and Expires are still stored. A date that
      /// fails to parse leaves the default in place.
      /// </summary>
      private bool inDateRange(XmlNode feed, ECExperience exp)
      {
         string tmpdate=readRSSItemValue(feed,"hpec:effectiveDate");
         string tmpdate2=readRSSItemValue(feed,"hpec:expireDate");
         bool ok=true;
         DateTime realeffectivedate= new DateTime(1999, 1, 1);
         DateTime realexpirationdate= new DateTime(2100, 1, 1);
         if (tmpdate!=null)
         {
            try
            {
               realeffectivedate= ECUtil.String2DateTime(tmpdate);
            }
            catch (Exception)
            {
               ECLogger.Log(String.Format("Filtering '{0}', invalid effectiveDate '{1}'",exp.Guid,tmpdate));
               remove(exp.Guid,false);
               ok=false;
            }
            adjustNextUpdate(realeffectivedate);
            DateTime today=ECUtil.Now();
            if (today.CompareTo(realeffectivedate)<0)
            {
               ECLogger.Log(String.Format("Filtering '{0}', before effectiveDate '{1}'",exp.Guid,tmpdate));
               remove(exp.Guid,false);
               ok=false;
            }
            exp.Effective=realeffectivedate;
         }
         if (tmpdate2!=null)
         {
            try
            {
               realexpirationdate= ECUtil.String2DateTime(tmpdate2);
            }
            catch (Exception)
            {
               ECLogger.Log(String.Format("Filtering '{0}', invalid expireDate '{1}'",exp.Guid,tmpdate2));
               remove(exp.Guid,false);
               ok=false;
            }
            adjustNextUpdate(realexpirationdate);
            DateTime today=ECUtil.Now();
            if (today.CompareTo(realexpirationdate)>0)
            {
               ECLogger.Log(String.Format("Filtering '{0}', after expireDate '{1}'",exp.Guid,tmpdate2));
               remove(exp.Guid,false);
               ok=false;
            }
            exp.Expires=realexpirationdate;
         }
         return ok;
      }

      /// <summary>
      /// An item is new when its effective date is on or after now minus WhatsNewWindow days.
      /// Example with a window of 14: an item effective 10 days ago is after the 14-days-ago mark,
      /// so it is new; one effective 20 days ago is not. Without an effective date the result is
      /// false.
      /// </summary>
      private bool inNewDateRange(XmlNode feed, ECExperience exp)
      {
         string tmpdate=readRSSItemValue(feed,"hpec:effectiveDate");
         bool isNew=false;
         DateTime realeffectivedate= new DateTime(2080, 1, 1);
         if (tmpdate!=null)
         {
            try
            {
               realeffectivedate= ECUtil.String2DateTime(tmpdate);
            }
            catch (Exception)
            {
               ECLogger.Log(String.Format("Filtering '{0}', invalid effectiveDate '{1}'",exp.Guid,tmpdate));
               remove(exp.Guid,false);
               isNew=false;
            }
            DateTime today2WeeksAgo=ECUtil.Now().AddDays(-1*ECConstants.WhatsNewWindow);
            // if the our 2 weeks ago day is earlier or the same as the day the advertisement
            // was promoted, we need this to show as NEW
            if (today2WeeksAgo.CompareTo(realeffectivedate) <= 0)
            {
               isNew=true;
            }
            exp.IsNewItem = isNew;
         }
         return isNew;
      }

      /*
       * A link starting with the known redirection host gets the targeting info appended:
       *
       * bd=brand, c=release, pf=gbu, cc=country and lang=language
       */
      private string redirectionDecoration(string url)
      {
         if (url.StartsWith(ECConstants.HPRedirectHostURL, true, null))
         {
            url = url+"&bd="+brand+"&c="+release+"&pf="+gbu;
            url = url+"&cc="+country+"&lang="+language;
         }
         return url;
      }

      /// <summary>
      /// Returns the first action of the given kind, in list order, or null when there is none.
      /// </summary>
      private ECAction findAction(ObservableCollection<ECAction> actions, int kind)
      {
         foreach (ECAction act in actions)
         {
            if (act.Kind == kind)
            {
               return act;
            }
         }
         return null;
      }

      /// <summary>
      /// For each listed uninstall key, readOneARP first refreshes the program from the registry,
      /// and only keys that yield an experience get the feed data. That experience is removed from
      /// all categories and then added only to this item's categories. A failed date or omit check
      /// ends the item after the removal, leaving the program out of every category for this run.
      /// removedp stays true only when no key yields an experience.
      /// </summary>
      private void readRSSItem_Activity(XmlNode feed)
      {
         string tmpguid = readRSSItemValue(feed, "guid");

         // The ARP removal may remove one or more arp entries during filtering
         // Keep track of the 'last' one seen and have it add the play and media stuff
         // to that one if needed
         Collection<string> arpwuks=readRSSItemValues(feed,"hpswc:windowsUninstallKey");
         // Track if we've removed any entry to this point
         bool removedp=true;
         foreach (string arpwuk in arpwuks)
         {
            ECExperience arpexp = readOneARP(arpwuk);
            if (arpexp!=null)
            {
               // Depends only on the item, so it either passes at the first key that yields an
               // experience or ends the whole item there.
               if (!meetsCommonCriteria(feed,tmpguid))
               {
                  return;
               }

               // since the latest entry we have is viable, 
               remove(arpwuk,false);
               removedp=false;

               // get title
               string tmptitle=readRSSItemValue(feed,"title");
               if (tmptitle!=null && tmptitle.Length!=0)
               {
                  arpexp.Title=tmptitle;
               }

               if (!inDateRange(feed,arpexp))
               {
                  return;
               }

               if (checkIfWUKOmitAttribute(feed, arpwuk))
               {
                  ECLogger.Log(String.Format("Filtering program:'{0}' because of omit flag for wuk: {1}",arpexp.Title, arpwuk));
                  return;
               }

               // get ranking
               string tmpranking=readRSSItemValue(feed,"hpec:ranking");
               if (tmpranking!=null && tmpranking.Length!=0)
               {
                  arpexp.Ranking=Int32.Parse(tmpranking);
               }

               // get description
               string tmpdesc=readRSSItemValue(feed,"description");
               if (tmpdesc!=null && tmpdesc.Length!=0)
               {
                  arpexp.Description=tmpdesc;
               }

               // get icon
               tmpdesc=readRSSItemAttribValue(feed,"hpec:icon",new String [] {"url","href"});
               if (tmpdesc!=null && tmpdesc.Length!=0)
               {
                  arpexp.IconUrl=tmpdesc;
               }
               else
               {
                  // try enclosure
                  tmpdesc=readRSSItemAttribValue(feed,"enclosure","url");
                  if (tmpdesc!=null && tmpdesc.Length!=0)
                  {
                     arpexp.IconUrl=tmpdesc;
                  }
               }
               // decorate
               arpexp.IsNewItem = inNewDateRange(feed, arpexp);

               // get banner
               tmpdesc=readRSSItemAttribValue(feed,"hpec:banner",new String [] {"url","href"});
               if (tmpdesc!=null && tmpdesc.Length!=0)
               {
                  arpexp.ImageUrl=tmpdesc;
                  arpexp.ImageAltText=readRSSItemValue(feed,"hpec:banner");
                  arpexp.ImageMime=readRSSItemAttribValue(feed,"hpec:banner","type");
                  int tmpheight=0;
                  Int32.TryParse(readRSSItemAttribValue(feed,"hpec:banner","height"),out tmpheight);
                  arpexp.ImageHeight=tmpheight;
                  tmpheight=0;
                  Int32.TryParse(readRSSItemAttribValue(feed,"hpec:banner","width"),out tmpheight);
                  arpexp.ImageWidth=tmpheight;
               }

               // first back up the ARP existing actions and then clear
               ObservableCollection<ECAction> oldactions=new ObservableCollection<ECAction>();
               // The existing actions are copied out before Clear, so for each kind the feed does
               // not supply, the program's own action can be put back through findAction.
               foreach (ECAction act in arpexp.Actions)
               {
                  oldactions.Add(act);
               }
               arpexp.Clear();

               // now rebuild clean
               string tmplaunch=readRSSItemValue(feed,"hpswc:launch");
               // For each action kind, an omit flag drops the feed's action without restoring the
               // old one. The backup is used only when the feed element is absent altogether.
               if (tmplaunch!=null)
               {
                  string buttontext=readRSSItemAttribValue(feed,"hpswc:launch","button");
                  //Check if there is the omit tag. This is used to omit the entry that comes from product feed.
                  // It is similar to what we do for the WUK omit. This is needed only for launch and uninstall.
                  string isOmitFlag = readRSSItemAttribValue(feed,"hpswc:launch","omit");
                  // Ignore product feed launch/install if omit is set. Look for missing or false omit element.
                  if (isOmitFlag == null || isOmitFlag.Equals("") || isOmitFlag.ToLower().Equals("false"))
                  {
                     arpexp.Add(new ECAction(buttontext,tmplaunch,ECAction.ActionKind.Launch));
                     // Now that you have added an action on this item's launch, cancel our usual hack of putting
                     // the icon used in the original ARP launch
                     arpexp.IconHint = null;
                  }
               }
               else
               {
                  // restore backup
                  ECAction launchAct=findAction(oldactions,ECAction.ActionKind.Launch);
                  if (launchAct!=null)
                  {
                     arpexp.Add(launchAct);
                  }
               }
               tmpdesc=readRSSItemValue(feed,"hpswc:modify");
               if (tmpdesc!=null)
               {
                  string buttontext=readRSSItemAttribValue(feed,"hpswc:modify","button");
                  string isOmitFlag = readRSSItemAttribValue(feed,"hpswc:modify","omit");
                  // Ignore product feed modify if omit is set. Look for missing or false omit element.
                  if (isOmitFlag == null || isOmitFlag.Equals("") || isOmitFlag.ToLower().Equals("false"))
                  {
                     arpexp.Add(new ECAction(buttontext,tmpdesc,ECAction.ActionKind.Modify));
                  }
               }
               else
               {
                  // restore backup
                  ECAction modAct=findAction(oldactions,ECAction.ActionKind.Modify);
                  if (modAct!=null)
                  {
                     arpexp.Add(modAct);
                  }
               }
               XmlNode bestlink=readRSSItemBestLink(feed);
               string tmplinkurl="";
               if (bestlink!=null)
               {
                  tmpdesc=bestlink.InnerText;
                  string buttontext = readRSSItemBestLinkButtonText(feed,bestlink);
                  string isOmitFlag = readRSSItemAttribValue(bestlink,"omit");
                  tmplinkurl=tmpdesc;
                  // Ignore product feed bestlink if omit is set.
                  if (isOmitFlag == null || isOmitFlag.Equals("") || isOmitFlag.ToLower().Equals("false"))
                  {
                     arpexp.Add(new ECAction(buttontext,tmplinkurl,ECAction.ActionKind.BestLink));
                  }
               }
               else
               {
                  // restore backup
                  ECAction linkAct=findAction(oldactions,ECAction.ActionKind.BestLink);
                  if (linkAct!=null)
                  {
                     arpexp.Add(linkAct);
                     tmplinkurl=linkAct.Parameter;
                  }
               }
               tmpdesc=readRSSItemAttribValue(feed,"hpec:media",new String [] {"url","href"});
               string tmpmediaurl="";
               if (tmpdesc != null)
               {
                  string buttonText = readRSSItemAttribValue(feed,"hpec:media","button");
                  string isOmitFlag = readRSSItemAttribValue(feed,"hpec:media","omit");
                  string mediaType = readRSSItemAttribValue(feed,"hpec:media","type");
                  tmpmediaurl=tmpdesc;
                  // Ignore product feed media if omit is set.
                  if (isOmitFlag == null || isOmitFlag.Equals("") || isOmitFlag.ToLower().Equals("false"))
                  {
                     arpexp.Add(new ECAction(buttonText,tmpdesc,ECAction.ActionKind.Media,mediaType));
                  }
               }
               else
               {
                  // restore backup
                  ECAction mediaAct=findAction(oldactions,ECAction.ActionKind.Media);
                  if (mediaAct!=null)
                  {
                     arpexp.Add(mediaAct);
                  }
               }
               tmpdesc=readRSSItemValue(feed,"hpswc:uninstall");
               if (tmpdesc!=null)
               {
                  string buttontext=readRSSItemAttribValue(feed,"hpswc:uninstall","button");
                  string isOmitFlag = readRSSItemAttribValue(feed,"hpswc:uninstall","omit");
                  // Ignore product feed uninstall if omit is set. Look for missing or false omit element.
                  if (isOmitFlag == null || isOmitFlag.Equals("") || isOmitFlag.ToLower().Equals("false"))
                  {
                     arpexp.Add(new ECAction(buttontext,tmpdesc,ECAction.ActionKind.Remove));
                  }
               }
               else
               {
                  // restore backup
                  ECAction remAct=findAction(oldactions,ECAction.ActionKind.Remove);
                  if (remAct!=null)
                  {
                     arpexp.Add(remAct);
                  }
               }

               //preview descriptive helper data
               if (ECUtil.getPreviewDescription())
               {
                  string dupstring = "";
                  dupstring+="WUK: "+arpexp.Guid;
                  dupstring+="\nGUID: "+tmpguid;
                  dupstring+="\nRANK: "+arpexp.Ranking;
                  dupstring+="\nFEED: "+currenturl;
                  if (tmplinkurl.Length != 0)
                  {
                     dupstring+="\nLINK: "+tmplinkurl;
                  }
                  if (arpexp.IconUrl != null && arpexp.IconUrl.Length!=0)
                  {
                     dupstring+="\nICON: "+arpexp.IconUrl;
                  }
                  if (tmpmediaurl.Length != 0)
                  {
                     dupstring+="\nMEDIA: "+tmpmediaurl;
                  }
                  if (tmplaunch!=null && tmplaunch.Length!=0)
                  {
                     dupstring+="\nLAUNCH: "+tmplaunch;
                  }
                  string sourceurl="";
                  tmpguid=readRSSItemAttribValue(feed,"source","url");
                  if (tmpguid!=null && tmpguid.Length!=0)
                  {
                     sourceurl=tmpguid;
                     dupstring+="\nSRCURL: "+sourceurl;
                  }
                  arpexp.Description+="\n\n"+dupstring;
                  dupstring = dupstring.Replace("\n", "^");
                  ECLogger.Log(String.Format("Preview Offer ^'{0}'^{1}", arpexp.Title, dupstring));
               }

               // now update categories
               string categories=readRSSItemCSV(feed,"category");
               // Categories are handled the same way as for opportunities: missing ones are
               // created hidden, and duplicate membership is avoided.
               foreach (string iid in categories.Split(ECConstants.DelimiterSplit))
               {
                  ECCategory cat=find(iid);
                  if (cat==null)
                  {
                     cat=new ECCategory(iid);
                     AddHidden(cat);
                  }
                  if (!cat.Contains(arpexp))
                  {
                     cat.Add(arpexp);
                  }
               }
            }
         }
         if (removedp)
         {
            // if we made it this far but removed all the arp entries
            // that happens due to duplicates in header detection
            ECLogger.Log(String.Format("Filtering '{0}' because of missing uninstall key(s)",tmpguid));
         }
      }

      /// <summary>
      /// Defines or updates a category's display data. A category that fails targeting or has
      /// expired keeps Keeper false from setKeepers, so cleanupShowHide drops it. The orphan
      /// category is kept only when ECUtil.getPreviewOrphans is true.
      /// </summary>
      private void readRSSItem_Category(XmlNode feed)
      {
         string tmpdesc=null;
         string cat_id = readRSSItemValue(feed, "category"); 
         ECCategory cat = find(cat_id);
         if (cat==null)
         {
            cat=new ECCategory(cat_id);
            AddHidden(cat);
         }
         if (!meetsCommonCriteria(feed,cat.Id))
         {
            return;
         }
         // expiration
         string tmpdate2=readRSSItemValue(feed,"hpec:expireDate");
         DateTime realexpirationdate= new DateTime(2100, 1, 1);
         if (tmpdate2!=null)
         {
            try
            {
               realexpirationdate= ECUtil.String2DateTime(tmpdate2);
            }
            catch (Exception)
            {
               ECLogger.Log(String.Format("Filtering '{0}', invalid expireDate '{1}'",cat.Id,tmpdate2));
               return;
            }
            adjustNextUpdate(realexpirationdate);
            DateTime today=ECUtil.Now();
            if (today.CompareTo(realexpirationdate)>0)
            {
               ECLogger.Log(String.Format("Filtering '{0}', after expireDate '{1}'",cat.Id,tmpdate2));
               return;
            }
         }

         // In a useful scenario, we're going to want empty orphan categories to persist and stay around
         // This can be important for scenarios of targeting in header and device/product
         // detection to ensure that the orphans are there-- but no experiences are targeted to
         // orphans in the current device.  Solve by setting a "show orphan override" via preview menu.
         // After all, if targeting is defined correctly, onderland app will not be in front of author.
         if (cat_id == ECConstants.OrphanCategoryID && !ECUtil.getPreviewOrphans())
         {
            cat.Keeper=false;
         }
         else
         {
            cat.Keeper=true;
         }
         cat.Feed=currenturl;
         tmpdesc=readRSSItemValue(feed,"title");
         if (tmpdesc!=null && tmpdesc.Length!=0)
         {
            cat.Title=tmpdesc;
         }
         tmpdesc=readRSSItemValue(feed,"description");
         if (tmpdesc!=null && tmpdesc.Length!=0)
         {
            cat.Description=tmpdesc;
         }
         tmpdesc=readRSSItemAttribValue(feed,new String [] {"hpec:icon"},new String [] {"url","href"});
         if (tmpdesc!=null && tmpdesc.Length!=0)
         {
            cat.IconUrl=tmpdesc;
         }
         // enclosure overrides the icon when present
         tmpdesc=readRSSItemAttribValue(feed,"enclosure","url");
         // Checked after hpec:icon, so an enclosure URL replaces an icon set just above.
         if (tmpdesc!=null && tmpdesc.Length!=0)
         {
            cat.IconUrl=tmpdesc;
         }
         // ranking
         tmpdesc=readRSSItemValue(feed,"hpec:ranking");
         if (tmpdesc!=null && tmpdesc.Length!=0)
         {
            cat.Ranking=Int32.Parse(tmpdesc);
         }
      }

      /// <summary>
      /// Runs allow-list checks in this order: language, gbu, country, the software filter, model,
      /// brand, retailer, release, version and product number. It then runs deny-list checks for
      /// country, brand, version, retailer, release, model and touchpoint. The first failing check
      /// logs under debuginfo and returns false. An item with none of these elements passes.
      /// </summary>
      private bool meetsCommonCriteria (XmlNode feed, string debuginfo)
      {
         // (default new product offering) language limiters in use
         if (excludeOnCSV(feed,new string[] {"hpec:lang"},language,debuginfo))
         {
            return false;
         }

         // (default new products offering) generalized business unit fam
         if (excludeOnCSV(feed,new string[] {"hpec:offer-gbu"},gbu,debuginfo))
         {
            return false;
         }

         // (default new products offering) country locale fam
         if (excludeOnCSV(feed,new string[] {"hpec:cc"},country,debuginfo))
         {
            return false;
         }

         string swfilter;
         swfilter=readRSSItemXml(feed,"hpswc:swFilters");
         if (swfilter!=null)
         {
            // The inner XML of hpswc:swFilters goes to ECUtil.ZalrilioFilter, and the item is
            // dropped when that returns false.
            if (!ECUtil.ZalrilioFilter(swfilter))
            {
               ECLogger.Log(String.Format("Filtering '{0}'; software filter returned false", debuginfo));
               return false;
            }
         }

         if (excludeOnCSV(feed,new string[] {"hpec:offer-model"},model,debuginfo))
         {
            return false;
         }

         if (excludeOnCSV(feed,new string[] {"hpec:offer-brand"},brand,debuginfo))
         {
            return false;
         }

         if (excludeOnCSV(feed,new string[] {"hpec:offer-retailer"},retailer,debuginfo))
         {
            return false;
         }

         if (excludeOnCSV(feed,new string[] {"hpec:offer-release"},release,debuginfo))
         {
            return false;
         }

         // note, there is no good corresponding operating system SKU that can be
         // detected in IE thus the client-side OSSKU filtering is no-op

         if (excludeOnCSV(feed,new string[] {"hpec:offer-version"},version,debuginfo))
         {
            return false;
         }

         if (excludeOnCSV(feed,new string[] {"hpec:offer-prodnumber"},prodnumber,debuginfo))
         {
            return false;
         }

         // these are for 'all but' not, e.g. all countries matching not(aaa or bbb] = show only for ccc
         if (excludeOnAllBut(feed,new string[] {"hpec:allbut-cc"},country,debuginfo))
         {
            // bad cc, do not display
            return false;
         }

         if (excludeOnAllBut(feed,new string[] {"hpec:allbut-brand"},brand,debuginfo))
         {
            // bad brand, do not display
            return false;
         }

         if (excludeOnAllBut(feed,new string[] {"hpec:allbut-version"},version,debuginfo))
         {
            // bad version, do not display
            return false;
         }

         if (excludeOnAllBut(feed,new string[] {"hpec:allbut-retailer"},retailer,debuginfo))
         {
            // bad retailer, do not display
            return false;
         }

         if (excludeOnAllBut(feed,new string[] {"hpec:allbut-release"},release,debuginfo))
         {
            // bad release, do not display
            return false;
         }

         if (excludeOnAllBut(feed,new string[] {"hpec:allbut-model"},model,debuginfo))
         {
            // bad model, do not display
            return false;
         }
         if (excludeOnAllBut(feed,new string[] {"hpec:allbut-tpoint"},ECConstants.DefaultTouchpoint,debuginfo))
         {
            // bad touchpoint, do not display
            return false;
         }

         return true;
      }

      private delegate void show_delegate(string id);
      /// <summary>
      /// Moves the first hidden category with this id into the shown list at its sorted place,
      /// removes the id from the saved hidden list, and saves. It returns right after the move, so
      /// the foreach never continues over the changed collection. An unknown id does nothing.
      /// </summary>
      public void show(string id)
      {
         // [STAThread] is required on client-consuming app, but not here
         // need this on another thread
         if (!CheckAccess())
         {
            this.Dispatcher.Invoke(DispatcherPriority.Background, new show_delegate(show), id);
            return;
         }
         foreach (ECCategory cat in hidden_Categories)
         {
            if (cat.Id.Equals(id))
            {
               hidden_Categories.Remove(cat);
               shown_Categories.Insert(findspot(shown_Categories,cat),cat);
               if (internalData!=null)
               {
                  internalData.removeHiddenCategory(cat.Id);
               }
               saveInternalData();
               return;
            }
         }
      }

      private delegate void hide_delegate(string id);
      /// <summary>
      /// An Unhideable category can be hidden only while empty. The id is added to the saved hidden
      /// list only when the category has items, so hides of empty categories during cleanup are not
      /// remembered and the category can come back.
      /// </summary>
      public void hide(string id)
      {
         // [STAThread] is required on client-consuming app, but not here
         // need this on another thread
         if (!CheckAccess())
         {
            this.Dispatcher.Invoke(DispatcherPriority.Background, new hide_delegate(hide), id);
            return;
         }
         foreach (ECCategory cat in shown_Categories)
         {
            if (cat.Id.Equals(id))
            {
               if (!cat.Unhideable || cat.Count==0)
               {
                  shown_Categories.Remove(cat);
                  hidden_Categories.Insert(findspot(hidden_Categories,cat),cat);
                  if (cat.Count!=0)
                  {
                     // interaction via ui not cleanup-- user choice remember it
                     if (internalData!=null)
                     {
                        internalData.addHiddenCategory(cat.Id);
                     }
                     saveInternalData();
                  }
                  return;
               }
            }
         }
      }

      private delegate ECCategory find_delegate(string id);
      /// <summary>
      /// Scans both collections fully, so when the same id is in both, the hidden one wins. Returns
      /// null when the id is absent. Called from the worker, it blocks until the Dispatcher has run
      /// it.
      /// </summary>
      public ECCategory find (string id)
      {
         ECCategory rv = null;
         // [STAThread] is required on client-consuming app, but not here
         // need this on another thread
         if (!CheckAccess())
         {
            rv = Dispatcher.Invoke(DispatcherPriority.Background, new find_delegate(find), id) as ECCategory;
            return rv;
         }
         foreach (ECCategory cat in shown_Categories)
         {
            if (cat.Id.Equals(id))
            {
               rv = cat;
            }
         }
         foreach (ECCategory cat in hidden_Categories)
         {
            if (cat.Id.Equals(id))
            {
               rv = cat;
            }
         }
         return rv;
      }

      private delegate ECExperience findguid_delegate(string guid);
      /// <summary>
      /// Follows the same rule as find, across the experiences of all categories: the last match in
      /// shown-then-hidden order is returned.
      /// </summary>
      public ECExperience findguid (string guid)
      {
         ECExperience rv = null;
         // [STAThread] is required on client-consuming app, but not here
         // need this on another thread
         if (!CheckAccess())
         {
            rv = Dispatcher.Invoke(DispatcherPriority.Background, new findguid_delegate(findguid), guid) as ECExperience;
            return rv;
         }
         foreach (ECCategory cat in shown_Categories)
         {
            ECExperience exp=cat.Find(guid);
            if (exp!=null)
            {
               rv=exp;
            }
         }
         foreach (ECCategory cat in hidden_Categories)
         {
            ECExperience exp=cat.Find(guid);
            if (exp!=null)
            {
               rv=exp;
            }
         }
         return rv;
      }

      private delegate void remove_delegate(string guid, bool updateExclude);
      /// <summary>
      /// Removes the experience from every category. Shown categories left empty, unless
      /// Unhideable, are collected and hidden after the loop, because hide changes
      /// shown_Categories. With updateExclude, the guid is added to the exclusion list and saved,
      /// so readArpHelper and readRSSItem_Opportunity skip it in later runs.
      /// </summary>
      public void remove (string guid, bool updateExclude)
      {
         // [STAThread] is required on client-consuming app, but not here
         // need this on another thread
         if (!CheckAccess())
         {
            Dispatcher.Invoke(DispatcherPriority.Background, new remove_delegate(remove), guid, updateExclude);
            return;
         }
         Collection<string> togo = new Collection<string>();
         foreach (ECCategory cat in shown_Categories)
         {
            ECExperience exp=cat.Find(guid);
            if (exp!=null)
            {
               cat.Remove(exp);
               // logging
               if (cat.Count==0 && !cat.Unhideable)
               {
                  ECLogger.Log(String.Format("Hiding category '{0}', exclusion leaves empty category",cat.Id));
                  // queue hide for later
                  togo.Add(cat.Id);
               }
            }
         }
         foreach (string s in togo)
         {
            hide(s);
         }
         foreach (ECCategory cat in hidden_Categories)
         {
            ECExperience exp=cat.Find(guid);
            if (exp!=null)
            {
               cat.Remove(exp);
            }
         }
         if (updateExclude)
         {
            // update exclusions
            if (internalData!=null)
            {
               internalData.addExcludedExperience(guid);
            }
            saveInternalData();
         }
      }

      static void ValidationCallback (object sender, System.Xml.Schema.ValidationEventArgs args)
      {
      }

      /// <summary>
      /// Get a window text hack so you can see some produced text inside a window without debugger
      /// </summary>
      public delegate void log_delegate(string s);
      /// <summary>
      /// Marshals to the Dispatcher and inserts at the front of logstore, so bound views show the
      /// newest line first.
      /// </summary>
      public void visuallog(string s)
      {
         // [STAThread] is required on client-consuming app, but not here
         // need this on another thread
         if (!CheckAccess())
         {
            this.Dispatcher.Invoke(DispatcherPriority.Background, new log_delegate(visuallog),s);
            return;
         }
         if (logstore!=null)
         {
            logstore.Insert(0,s);
         }
      }

      /// <summary>
      /// Constructing ECInternalDataPersistence without arguments yields the stored data. Its
      /// NewConfigFile flag is copied out for initFiltersAndFeeds and RunWorkerCompleted.
      /// </summary>
      private void loadInternalData()
      {
         ECInternalDataPersistence persist=new ECInternalDataPersistence();
         newConfigFile = persist.InternalData.NewConfigFile;
         internalData=persist.InternalData;
      }

      /// <summary>
      /// Constructing ECInternalDataPersistence with the data is the whole save step here. An empty
      /// ECInternalData is created first if none was loaded.
      /// </summary>
      private void saveInternalData()
      {
         if (internalData==null)
         {
            internalData=new ECInternalData();
         }
         ECInternalDataPersistence persist=new ECInternalDataPersistence(internalData);
      }

      private delegate ImageSource obtainImageDisplayIcon_delegate(string arg);
      /// <summary>
      /// Accepts an existing file path, a "path,n" icon reference, or a string split on the feed
      /// delimiter whose first part is taken as the file. Example: "app.exe,2", when it is not
      /// itself an existing file, matches the pattern and yields "app.exe". The icon associated
      /// with that file is converted to a BitmapImage.
      /// </summary>
      private ImageSource obtainImageDisplayIcon(string arg)
      {
         // [STAThread] is required on client-consuming app, but not here
         // need this on another thread
         if (!CheckAccess())
         {
            return (ImageSource)Dispatcher.Invoke(DispatcherPriority.Background, new obtainImageDisplayIcon_delegate(obtainImageDisplayIcon),arg);
         }
         System.Drawing.Icon ico=null;
         string [] args=null;
         string fullfile=null;
         // Matches a comma followed by digits at the very end, such as ",0" in "setup.exe,0".
         Regex rx = new Regex(",[0-9]+$");
         if (File.Exists(arg))
         {
            // call sring is C:\xxx\yyy.exe or something where GetAssociatedFileIcon will pick a default from exe
            fullfile=arg;
            args=new string [] {arg};
         }
         else if (rx.IsMatch(arg))
         {
            // call string is "C:\xxx\yyy.exe",n we want to pick default or param n
            args=arg.Split(ECConstants.CommaSplit);
            fullfile=args[0];
         }
         else
         {
            // both built from original regstring, use quote to find halves
            args=arg.Split(ECConstants.DelimiterSplit);
            fullfile=args[0];
         }
         int iconnum=0;
         if (args.Length>1)
         {
            // make sure that numbers are numbers only-- non-numbers just dump to default icon
            try
            {
               // An index that is not a number falls back to 0.
               if (!Int32.TryParse(args[1],out iconnum))
               {
                  iconnum=0;
               }
            }
            catch {}
         }
         if (ico==null)
         {
            try
            {
               ECIconUtil iconutil = new ECIconUtil();
               ico = iconutil.GetAssociatedFileIcon(fullfile);
            }
            catch {}
         }
         if (ico!=null)
         {
            // The icon is saved into a MemoryStream, rewound, and decoded from it. The result is
            // null when no icon could be obtained.
            MemoryStream s=new MemoryStream();
            ico.Save(s);
            s.Position=0;
            BitmapImage b=new BitmapImage();
            b.BeginInit();
            b.StreamSource=s;
            b.EndInit();
            return b;
         }
         else
         {
            return null;
         }
      }

      private delegate ImageSource obtainImagePathIcon_delegate(string path);
      /// <summary>
      /// Takes command-line tokens from ECUtil.tokenize and strips one pair of surrounding quotes
      /// from each. It returns the icon of the first token that is an existing file and yields an
      /// icon, otherwise null. Example: the token "\"x.exe\"" becomes x.exe before the File.Exists
      /// check.
      /// </summary>
      private ImageSource obtainImagePathIcon(string path)
      {
         // [STAThread] is required on client-consuming app, but not here
         // need this on another thread
         if (!CheckAccess())
         {
            return (ImageSource)Dispatcher.Invoke(DispatcherPriority.Background, new obtainImagePathIcon_delegate(obtainImagePathIcon),path);
         }
         ImageSource icon=null;
         string [] strings=ECUtil.tokenize(path);
         foreach (string s in strings)
         {
            String ss = s.Trim();
            if (ss.Length>0)
            {
               // remove any quotes we learned in the tokenization
               if (ss.StartsWith("\"") && ss.EndsWith("\""))
               {
                  ss=ss.Substring(1,ss.Length-2);
               }
               if (ss.Length>0 && File.Exists(ss))
               {
                  icon=obtainImageDisplayIcon(ss);
                  if (icon!=null)
                  {
                     break;
                  }
               }
            }
         }
         return icon;
      }

      // hacky access to cache mechanism for direct RSS access
      private Stream getCachedStreamWithTTL(String uri_string)
      {
         if (uri_string==null || uri_string=="")
         {
            return null;
         }
         // unescape DOS commands, or other XML escapes once
         uri_string = ECUtil.unescape(uri_string);
         try
         {
            Uri uri=new Uri(uri_string);
            if (uri.Scheme.Equals("http") || uri.Scheme.Equals("https"))
            {
               DateTime reloadtime=internalData.getUrlReloadTime(uri_string);
               if (ECUtil.Now().CompareTo(reloadtime)>0)
               {
                  ECLogger.Log(String.Format("Forcing reload of '{0}' due to TTL", uri));
                  HttpRequestCachePolicy cachePolicy =
                     new HttpRequestCachePolicy(HttpRequestCacheLevel.Reload);
                  // DefaultCachePolicy is process-wide, so setting it here affects every
                  // WebRequest created afterwards, not only this one.
                  HttpWebRequest.DefaultCachePolicy=cachePolicy;

                  WebRequest req=WebRequest.Create(uri.OriginalString);
                  // A WebRequestTimeout of -1 keeps the request's default and 0 means no timeout
                  // (-1 in WebRequest.Timeout). Any other value is used as milliseconds.
                  if (ECConstants.WebRequestTimeout!=-1)
                  {
                     if (ECConstants.WebRequestTimeout!=0)
                     {
                        req.Timeout=ECConstants.WebRequestTimeout;
                     }
                     else
                     {
                        // means infinity
                        req.Timeout=-1;
                     }
                  }
                  WebResponse response = req.GetResponse();
                  Stream stream = response.GetResponseStream();
                  ECLogger.Log(String.Format("Retrieved from internet '{0}' ", uri_string));
                  // Success, clear failures
                  internalData.clrUrlFailure(uri_string);
                  // save in public download folder where ECUtil::putcache can find it
                  return ECUtil.putcache(uri_string,stream);
               }
            }
         }
         catch (Exception e)
         {
            while (e.InnerException!=null)
            {
               e=e.InnerException;
            }
            ECLogger.Log("Exception while fetching with TTL: "+e.Message);
         }
         Stream otherstream=ECUtil.getCachedStream(uri_string);
         if (otherstream==null)
         {
            setExponentialDelayForReload(uri_string);
         }
         return otherstream;
      }

      /// <summary>
      /// The delay in hours is 2 to the power of the failure count recorded before this failure,
      /// capped at 32. Example: 0 earlier failures give 1 hour, 3 give 8, 5 give 32, and 6 would
      /// give 64 but is cut to 32. Both the URL's reload time and nextUpdate are set to that point,
      /// and the "All" counter is incremented too.
      /// </summary>
      private void setExponentialDelayForReload(string uri_string)
      {
         // failed, now set up exponential backoff
         if (internalData!=null)
         {
            int failures=internalData.getUrlFailures(uri_string);
            int delay_hours=(int)(1<<failures);
            internalData.addUrlFailure("All");
            internalData.addUrlFailure(uri_string);
            if (delay_hours > 32)
            {
               delay_hours=32;
            }
            DateTime newdelay=ECUtil.Now()+new TimeSpan(delay_hours,0,0);
            ECLogger.Log("Shifting reload to "+ECUtil.DateTime2String(newdelay));
            internalData.addUrlReloadTime(uri_string,newdelay);
            forceNextUpdate(newdelay);
         }
      }

      private delegate void setKeepers_delegate(bool value);
      /// <summary>
      /// The mark step of readAllFeeds: every category and every experience in both collections
      /// gets the value.
      /// </summary>
      private void setKeepers(bool value)
      {
         // [STAThread] is required on client-consuming app, but not here
         // need this on another thread
         if (!CheckAccess())
         {
            this.Dispatcher.Invoke(DispatcherPriority.Background, new setKeepers_delegate(setKeepers), value);
            return;
         }
         foreach (ECCategory cat in shown_Categories)
         {
            cat.Keeper=value;
            foreach (ECExperience exp in cat.Experiences)
            {
               exp.Keeper=value;
            }
         }
         foreach (ECCategory cat in hidden_Categories)
         {
            cat.Keeper=value;
            foreach (ECExperience exp in cat.Experiences)
            {
               exp.Keeper=value;
            }
         }
      }

      private delegate void AddShown_delegate(ECCategory cat);
      private void AddShown(ECCategory cat)
      {
         // [STAThread] is required on client-consuming app, but not here
         // need this on another thread
         if (!CheckAccess())
         {
            this.Dispatcher.Invoke(DispatcherPriority.Background, new AddShown_delegate(AddShown),cat);
            return;
         }
         shown_Categories.Add(cat);
      }
      private delegate void RemoveShown_delegate(ECCategory cat);
      private void RemoveShown(ECCategory cat)
      {
         // [STAThread] is required on client-consuming app, but not here
         // need this on another thread
         if (!CheckAccess())
         {
            this.Dispatcher.Invoke(DispatcherPriority.Background, new RemoveShown_delegate(RemoveShown),cat);
            return;
         }
         shown_Categories.Remove(cat);
      }
      private delegate void AddHidden_delegate(ECCategory cat);
      /// <summary>
      /// The path by which every category created in this class enters the model; the add is
      /// marshalled to the Dispatcher like the other collection changes.
      /// </summary>
      private void AddHidden(ECCategory cat)
      {
         // [STAThread] is required on client-consuming app, but not here
         // need this on another thread
         if (!CheckAccess())
         {
            this.Dispatcher.Invoke(DispatcherPriority.Background, new AddHidden_delegate(AddHidden),cat);
            return;
         }
         hidden_Categories.Add(cat);
      }
      private delegate void RemoveHidden_delegate(ECCategory cat);
      private void RemoveHidden(ECCategory cat)
      {
         // [STAThread] is required on client-consuming app, but not here
         // need this on another thread
         if (!CheckAccess())
         {
            this.Dispatcher.Invoke(DispatcherPriority.Background, new RemoveHidden_delegate(RemoveHidden),cat);
            return;
         }
         hidden_Categories.Remove(cat);
      }

      /// <summary>
      /// Set in the constructor. bitmapimageFromUrlHelper checks thread access through it.
      /// </summary>
      public static ECData singleton=null;
      private EventHandler DisposeStreamSourceEventHandler=null;
      /// <summary>
      /// Handler for BitmapImage.DownloadCompleted. It closes and releases the source stream and
      /// detaches itself, so the image no longer holds the stream.
      /// </summary>
      private void DisposeStreamSource(object sender, EventArgs args)
      {
         BitmapImage b = sender as BitmapImage;
         if (b != null)
         {
            b.BeginInit();
            b.StreamSource.Close();
            b.StreamSource.Dispose();
            b.StreamSource=null;
            b.DownloadCompleted-=DisposeStreamSourceEventHandler;
            b.EndInit();
         }
      }
      private delegate BitmapImage bitmapimageFromUrlHelper_delegate(Stream s, string url);
      /// <summary>
      /// Builds the image on the Dispatcher thread so it is owned there. CacheOption.OnLoad decodes
      /// the whole image during EndInit, so the stream is no longer needed afterwards. A
      /// zero-length stream gives null, and any failure is logged and also gives null.
      /// </summary>
      private BitmapImage bitmapimageFromUrlHelper(Stream s, string url)
      {
         // [STAThread] is required on client-consuming app, but not here
         // need this on another thread
         if (!singleton.CheckAccess())
         {
            return (BitmapImage)Dispatcher.Invoke(DispatcherPriority.Background, new bitmapimageFromUrlHelper_delegate(bitmapimageFromUrlHelper),s,url);
         }
         if (DisposeStreamSourceEventHandler==null)
         {
            DisposeStreamSourceEventHandler=new EventHandler(DisposeStreamSource);
         }
         // make it null by default
         BitmapImage i=null;
         try
         {
            i=new BitmapImage();
            if (0==s.Length)
            {
               return null;
            }
            i.BeginInit();
            i.CacheOption=BitmapCacheOption.OnLoad;
            i.StreamSource=s;
            i.EndInit();
            if (i.IsDownloading)
            {
               i.DownloadCompleted+=DisposeStreamSourceEventHandler;
            }
         }
         catch (Exception e)
         {
            while (e.InnerException!=null)
            {
               e=e.InnerException;
            }
            ECLogger.Log(String.Format("Problem loading bitmap from '{0}':{1}",url,e.Message));
            i=null;
         }
         return i;
      }
      /// <summary>
      /// Reads only from ECUtil's local cache and never downloads. URLs ending in ".swf"
      /// (case-sensitive check) return null, and so does a URL with nothing cached.
      /// </summary>
      public BitmapImage bitmapimageFromUrl(String url)
      {
         // Stop shock board because it's a flash
         if (url.EndsWith(".swf"))
         {
            return null;
         }
         Stream s=ECUtil.getCachedStream(url);
         BitmapImage i=null;
         if (s!=null)
         {
            i=bitmapimageFromUrlHelper(s,url);
         }
         return i;
      }
   }
}
