/*
 * Sends a text message to a mailslot that a running instance is expected to have created. Opening
 * with OPEN_EXISTING fails when no listener exists, and SendMessageToMailSlot then returns false
 * rather than throwing. The text goes out as UTF-16 bytes in one WriteFile call, and the handle is
 * closed on both the success and the write-failure path. The private enums mirror Win32 CreateFile
 * values and are cast to uint for the overload that sets the last error.
 */
using System;
using System.Data;

using System.Runtime.InteropServices;
using System.Security;
using System.Text;
namespace DorreVan.Common.VersionManager
{
	/// <summary>
	/// Sends messages to the mailslot of a running instance.
	/// </summary>
	public sealed class AppSender
	{
		/// <summary>
		/// CreateFile signals failure with -1 rather than zero, so the handle must be compared with
		/// this value.
		/// </summary>
		public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1) ;
		public static readonly IntPtr MAILSLOT_WAIT_FOREVER = new IntPtr(-1);
		/// <summary>
		/// The dot names the local machine; the receiving process must create a mailslot with
		/// exactly this name.
		/// </summary>
		public static readonly string nameMailSlot = @"\\.\mailslot\hp_advisor_mailslot" ;

		private enum CREATION_DISPOSITION : ulong 
		{ 
			CREATE_NEW        = 1,
			CREATE_ALWAYS     = 2,
			OPEN_EXISTING     = 3,
			OPEN_ALWAYS       = 4,
			TRUNCATE_EXISTING = 5
		}

		private enum DESIRED_ACCESS : ulong
		{
			GENERIC_READ    = 0x80000000,
			GENERIC_WRITE   = 0x40000000,
			GENERIC_EXECUTE = 0x20000000,
			GENERIC_ALL     = 0x10000000
		}

		private enum FLAGSANDATTRIBUTES : ulong 
		{
			FILE_ATTRIBUTE_READONLY            = 0x00000001,
			FILE_ATTRIBUTE_HIDDEN              = 0x00000002,
			FILE_ATTRIBUTE_SYSTEM              = 0x00000004,
			FILE_ATTRIBUTE_DIRECTORY           = 0x00000010,
			FILE_ATTRIBUTE_ARCHIVE             = 0x00000020,
			FILE_ATTRIBUTE_ENCRYPTED           = 0x00000040,
			FILE_ATTRIBUTE_NORMAL              = 0x00000080,
			FILE_ATTRIBUTE_TEMPORARY           = 0x00000100,
			FILE_ATTRIBUTE_SPARSE_FILE         = 0x00000200,
			FILE_ATTRIBUTE_REPARSE_POINT       = 0x00000400,
			FILE_ATTRIBUTE_COMPRESSED          = 0x00000800,
			FILE_ATTRIBUTE_OFFLINE             = 0x00001000,
			FILE_ATTRIBUTE_NOT_CONTENT_INDEXED = 0x00002000
		}

		private enum SHARE_MODE : ulong
		{
			FILE_SHARE_READ   = 0x00000001,
			FILE_SHARE_WRITE  = 0x00000002,
			FILE_SHARE_DELETE = 0x00000004
		}


		[DllImport("Kernel32.dll", SetLastError=true)] 
		static extern IntPtr CreateFile(
			string lpFileName,
			uint dwDesiredAccess,
			uint dwShareMode,
			IntPtr lpSecurityAttributes,
			uint dwCreationDisposition,
			uint dwFlagsAndAttributes,
			IntPtr hTemplateFile) ;

		[DllImport("Kernel32.dll")] 
		static extern IntPtr CreateFile(
			string lpFileName,
			DESIRED_ACCESS    daDesiredAccess,
			SHARE_MODE        smShareMode,
			IntPtr            lpSecurityAttributes,
			CREATION_DISPOSITION dwCreationDisposition,
			FLAGSANDATTRIBUTES   dwFlagsAndAttributes,
			IntPtr            hTemplateFile);

		[DllImport("kernel32.dll", SetLastError=true)] 
		static extern bool CloseHandle(IntPtr hObject);

		[DllImport("Kernel32.dll")] 
		extern static bool WriteFile(
			IntPtr fFile, 
			byte[] lpBuffer, 
			uint nNumberOfBytesToWrite, 
			out uint lpNumberOfBytesWritten, 
			IntPtr lpOverlapped) ;

		public AppSender()
		{
		}

		public bool SendMessageToMailSlot( string message) 
		{
			// Write access with OPEN_EXISTING makes this a mailslot client, which can only open a
			// slot a server has already created.
			IntPtr h=CreateFile(nameMailSlot,
				(uint)DESIRED_ACCESS.GENERIC_WRITE,
				(uint)SHARE_MODE.FILE_SHARE_READ,
				IntPtr.Zero,
				(uint)CREATION_DISPOSITION.OPEN_EXISTING,
				(uint)  FLAGSANDATTRIBUTES.FILE_ATTRIBUTE_NORMAL,
				IntPtr.Zero);

			if (h==INVALID_HANDLE_VALUE) 
			{
				// this code does not matter, its okay if no listener is there
				System.Runtime.InteropServices.Marshal.GetLastWin32Error() ;
				return false ;
			}

			// Encoding.Unicode is UTF-16 little-endian, so "hi" becomes 4 bytes; the receiver has
			// to decode with the same encoding.
			byte[] outBuf = Encoding.Unicode.GetBytes( message) ;
			uint dwBytesWritten = 0 ;
			// Each successful WriteFile delivers one whole message to the mailslot.
			if (!WriteFile(h, outBuf , (uint)outBuf.Length, out dwBytesWritten, IntPtr.Zero))
			{
				CloseHandle(h);
				return false ;
			}

			CloseHandle(h);
			return true ;
		}

	}
}
