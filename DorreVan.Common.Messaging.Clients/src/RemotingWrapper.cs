using System ;
using System.Collections;
using System.Runtime.Remoting ;
using System.Runtime.Remoting.Channels ;
using System.Runtime.Remoting.Channels.Ipc ;
using System.Threading ;
using System.Reflection ;
using DorreVan.Common.Messaging.Interface ;
using DorreVan.Common.Utility.Logging ;

namespace DorreVan.Common.Messaging.Clients
{
	/// <summary>
	/// This class implements the IMessagingClient interface and is the
	/// client that starts and stops remoting server.
	/// </summary>
	public class RemotingWrapper : IMessagingClient
	{
		private Thread m_RemotingThread ;

		private bool Exit = false;

		private string SYNC_OBJECT = "TEST" ;

		static private IMessagingServer m_MsgServer ;

		public RemotingWrapper()
		{
			m_RemotingThread = new Thread ( new ThreadStart( StartRemotingServer ));
		}

		public static IMessagingServer GetMessagingServer()
		{
			return m_MsgServer ;
		}

		/// <summary>
		/// This function creates IPC channel and starts listening.
		/// </summary>
		private void StartRemotingServer()
		{
			Monitor.Enter( SYNC_OBJECT ) ;
			try 
			{
				IDictionary props = new Hashtable();
				props["typeFilterLevel"] = "Low";
				props["portName"] = "dorrevan";
				props["name"] = "ipc hpa";
			
				BinaryServerFormatterSinkProvider Provider = new BinaryServerFormatterSinkProvider(props, null);
				BinaryClientFormatterSinkProvider ClientProvider = new BinaryClientFormatterSinkProvider(props, null);

				IpcChannel ipcChannel = new IpcChannel( props, ClientProvider, Provider );
			
				ChannelServices.RegisterChannel(ipcChannel, false) ;

				RemotingConfiguration.RegisterWellKnownServiceType( typeof(RemotingServer), 
					"RemotingServer.rem", WellKnownObjectMode.Singleton ) ;

				while( !Exit ) 
				{
					Monitor.Wait( SYNC_OBJECT ) ;
				}

				// stop() was called: the channel and its named pipe are released
				ChannelServices.UnregisterChannel( ipcChannel ) ;
			}
			catch( Exception ex )
			{
				Log.HandleException( ex , MethodBase.GetCurrentMethod().DeclaringType );
			}
			finally
			{
				Monitor.Exit( SYNC_OBJECT ) ;
			}
		}

		/// <summary>
		/// Starts the remoting channel
		/// </summary>
		/// <param name="sender">The Messaging server object.</param>
		public void start( IMessagingServer sender )
		{
			m_MsgServer = sender ;

			RemotingServer.InitMsgServer( sender );
			m_RemotingThread.Start() ;
		}

		/// <summary>
		/// Stops the remoting channel
		/// </summary>
		public void stop()
		{
			Monitor.Enter( SYNC_OBJECT ) ;
			Exit = true ;
			Monitor.Pulse( SYNC_OBJECT );
			Monitor.Exit( SYNC_OBJECT );

			m_RemotingThread.Join() ;

			RemotingServer.UnInitMsgServer();
		}
	}
}
