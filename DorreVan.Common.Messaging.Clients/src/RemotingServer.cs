/*
 * Forwards message requests to one static IMessagingServer that all instances of this
 * MarshalByRefObject share. InitMsgServer must run first: it stores the server, connects, and
 * keeps the returned client ID. UnInitMsgServer later disconnects with that ID. Each forwarding
 * method does nothing when no server is set. On an exception it asks Log.HandleException whether
 * to rethrow, and otherwise swallows it. The move methods pass the caller's ClientID, while
 * delete, get, store and update use the stored ID.
 */
using System ;
using System.Reflection;
using DorreVan.Common.Messaging.Messages ;
using DorreVan.Common.Messaging.Interface ;
using DorreVan.Common.Utility.Logging ;

namespace DorreVan.Common.Messaging.Clients
{
	/// <summary>
	/// Summary description for RemotingServer.
	/// The UI will get a proxy object for this server. 
	/// This object sits in the service. 
	/// The UI thus communicates with this server to talk to the service.
	/// 
	/// The implementation of this server class relies on another object.
	/// i.e. IMessagingServer. 
	/// The IMessagingServer object is initialized by the service.
	/// </summary>
	public class RemotingServer : MarshalByRefObject
	{
		#region Class Variables

		/// <summary>
		/// Static, so every instance created for remote callers reaches the same server. It stays
		/// null until InitMsgServer runs.
		/// </summary>
		static private IMessagingServer m_MsgServer = null;

		/// <summary>
		/// Holds the ID returned by Connect, which the delete, get, store and update calls and
		/// DisConnect all use.
		/// </summary>
		static private string m_ClientID ;

		#endregion Class Variables

		#region Constructor

		public RemotingServer()
		{
		}

		#endregion

		#region Init and UnInit

		protected internal static void InitMsgServer( IMessagingServer MsgServer )
		{
			m_MsgServer = MsgServer ;
			// Connect runs only after the field is set, so the server is already visible to the
			// forwarding methods when the ID is requested.
			m_ClientID = m_MsgServer.Connect();
		}

		protected internal static void UnInitMsgServer( )
		{
			// Has no null check, so InitMsgServer must have run before this is called.
			m_MsgServer.DisConnect( m_ClientID );
		}

		#endregion Init and UnInit

		#region Server and Client communication methods.

		public string Ping() 
		{
			return "HelloWorld";
		}

		public void MoveMessageBasedOnFilter( string ClientID, Enum_Store ToStore, MessageFilter MsgFilter )
		{
			if( m_MsgServer != null )
			{
				try
				{
					// Uses the ClientID supplied by the caller rather than the stored m_ClientID.
					m_MsgServer.MoveMessageBasedOnFilter( ClientID, ToStore, MsgFilter );	 
				}
				catch( Exception ex )
				{
					// When HandleException returns true, the bare throw rethrows the original
					// exception with its stack. When it returns false, the call returns normally.
					bool rethrow = Log.HandleException( ex,MethodBase.GetCurrentMethod().DeclaringType );
					if( rethrow )
					{
						throw ;
					}
				}
			}
		}

		public void MoveSelectedMessages( string ClientID, MessageList MsgList,Enum_Store FromStore, Enum_Store ToStore )
		{
			if( m_MsgServer != null )
			{
				try
				{
					m_MsgServer.MoveSelectedMessages( ClientID, MsgList, FromStore, ToStore );
				}
				catch( Exception ex )
				{
					bool rethrow = Log.HandleException( ex,MethodBase.GetCurrentMethod().DeclaringType );
					if( rethrow )
					{
						throw ;
					}
				}
			}
		}

		public void DeleteMessageBasedOnFilter( MessageFilter MsgFilter )
		{
			if( m_MsgServer != null )
			{
				try
				{
					m_MsgServer.DeleteMessageBasedOnFilter( m_ClientID, MsgFilter );
				}
				catch( Exception ex )
				{
					bool rethrow = Log.HandleException( ex,MethodBase.GetCurrentMethod().DeclaringType );
					if( rethrow )
					{
						throw ;
					}
				}
			}
		}

		public void DeleteSelectedMessages( MessageList MsgList, Enum_Store Store )
		{
			if( m_MsgServer != null )
			{
				try
				{
					m_MsgServer.DeleteSelectedMessages( m_ClientID,MsgList, Store );
				}
				catch( Exception ex )
				{
					bool rethrow = Log.HandleException( ex,MethodBase.GetCurrentMethod().DeclaringType );
					if( rethrow )
					{
						throw ;
					}
				}
			}
		}

		public MessageList GetMessages( MessageFilter MsgFilter )
		{
			if(m_MsgServer != null )
			{
				try
				{
					return m_MsgServer.GetMessages( m_ClientID, MsgFilter );
				}
				catch( Exception ex )
				{
					if( Log.HandleException( ex,MethodBase.GetCurrentMethod().DeclaringType ) )
					{
						throw ;
					}
				}
			}
			// Reached when no server is set or when an exception was swallowed, so callers must
			// handle a null list.
			return null ;
		}

		public void StoreMessage( MessageList MsgList, Enum_Store Store )
		{
			if( m_MsgServer != null )
			{
				try
				{
					m_MsgServer.StoreMessage( m_ClientID ,MsgList, Store );
				}
				catch( Exception ex )
				{
					bool rethrow = Log.HandleException( ex,MethodBase.GetCurrentMethod().DeclaringType );
					if( rethrow )
					{
						throw ;
					}
				}
			}
		}

		public void UpdateMessage( Message msg, Enum_Store Store )
		{
			if( m_MsgServer != null )
			{
				try
				{
					m_MsgServer.UpdateMessage( m_ClientID ,msg, Store );
				}
				catch( Exception ex )
				{
					bool rethrow = Log.HandleException( ex,MethodBase.GetCurrentMethod().DeclaringType );
					if( rethrow )
					{
						throw ;
					}
				}
			}
		}

		#endregion Server and Client communication methods.
	}
}
