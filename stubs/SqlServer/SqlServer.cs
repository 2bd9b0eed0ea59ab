// A stand-in for SQL Server: speaks the part of TDS 7.4 that System.Data.SqlClient uses (no TLS, any user, SQL batches,
// transactions) on 127.0.0.1, and runs each batch on one in-memory SQLite database, every column sent as NVARCHAR.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace Stubs {
	public class SqlServer : IDisposable {
		private const int c_PacketDataSize = 4088;
		// the paging batch of DBTableSQLBase.GetTBL: a SCROLL cursor read by FETCH ABSOLUTE {1} and FETCH NEXT while @curRow < {2}
		private static readonly Regex s_PagingBatch = new Regex(@"READ_ONLY FOR (.*) OPEN Select_Cur SET @curRow = (\d+) .* WHILE @curRow < (\d+)", RegexOptions.Singleline);
		private TcpListener m_Listener;
		private string m_ConnectionString = "Data Source=" + Guid.NewGuid() + ";Mode=Memory;Cache=Shared";
		private SqliteConnection m_KeepDatabase;

		public int Port { get { return ((IPEndPoint)m_Listener.LocalEndpoint).Port; } }

		public static void Main(string[] inArgs) {
			using (new SqlServer(inArgs.Length > 0 ? int.Parse(inArgs[0]) : 1433))
				Thread.Sleep(Timeout.Infinite);
		}

		public SqlServer(int inPort) {
			m_KeepDatabase = new SqliteConnection(m_ConnectionString);
			m_KeepDatabase.Open();
			m_Listener = new TcpListener(IPAddress.Loopback, inPort);
			m_Listener.Start();
			new Thread(Accept) { IsBackground = true }.Start();
		}

		public void Dispose() {
			m_Listener.Stop();
			m_KeepDatabase.Dispose();
		}

		private void Accept() {
			try {
				while (true) {
					TcpClient local_Client = m_Listener.AcceptTcpClient();
					new Thread(() => Serve(local_Client)) { IsBackground = true }.Start();
				}
			} catch (SocketException) {
				// stopped
			}
		}

		private void Serve(TcpClient inClient) {
			using (inClient)
			using (SqliteConnection local_Database = new SqliteConnection(m_ConnectionString)) {
				local_Database.Open();
				NetworkStream local_Stream = inClient.GetStream();
				try {
					while (true) {
						byte local_Type;
						byte[] local_Message = Receive(local_Stream, out local_Type);
						int local_HeadersLength = BitConverter.ToInt32(local_Message, 0); // ALL_HEADERS, before a batch's text or a transaction request
						MemoryStream local_Response = new MemoryStream();
						BinaryWriter local_Writer = new BinaryWriter(local_Response, Encoding.Unicode);
						try {
							if (local_Type == 0x12)
								local_Writer.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 2 }); // PRELOGIN: version 16, encryption not supported
							else if (local_Type == 0x10)
								LoginAck(local_Writer);
							else if (local_Type == 0x01)
								Batch(local_Writer, local_Database, Encoding.Unicode.GetString(local_Message, local_HeadersLength, local_Message.Length - local_HeadersLength));
							else if (local_Type == 0x0E)
								TransactionManager(local_Writer, local_Database, BitConverter.ToUInt16(local_Message, local_HeadersLength));
						} catch (SqliteException local_Exception) {
							Error(local_Writer, local_Exception.Message);
						}
						Send(local_Stream, local_Response.ToArray());
					}
				} catch (IOException) {
					// the client closed the connection
				}
			}
		}

		private static byte[] Receive(Stream inStream, out byte outType) {
			MemoryStream local_Message = new MemoryStream();
			byte[] local_Header = new byte[8];
			do {
				inStream.ReadExactly(local_Header);
				outType = local_Header[0];
				byte[] local_Data = new byte[(local_Header[2] << 8 | local_Header[3]) - 8];
				inStream.ReadExactly(local_Data);
				local_Message.Write(local_Data);
			} while ((local_Header[1] & 1) == 0);
			return local_Message.ToArray();
		}

		private static void Send(Stream inStream, byte[] inData) {
			for (int local_Offset = 0; local_Offset < inData.Length; local_Offset += c_PacketDataSize) {
				int local_Size = Math.Min(c_PacketDataSize, inData.Length - local_Offset);
				bool local_Last = local_Offset + local_Size == inData.Length;
				inStream.Write(new byte[] { 4, (byte)(local_Last ? 1 : 0), (byte)((local_Size + 8) >> 8), (byte)(local_Size + 8), 0, 0, 1, 0 });
				inStream.Write(inData, local_Offset, local_Size);
			}
		}

		private static void LoginAck(BinaryWriter inWriter) {
			string local_Name = "SQLite stand-in";
			inWriter.Write((byte)0xAD);
			inWriter.Write((ushort)(10 + local_Name.Length * 2));
			inWriter.Write(new byte[] { 1, 0x74, 0, 0, 4, (byte)local_Name.Length });
			inWriter.Write(local_Name.ToCharArray());
			inWriter.Write(new byte[] { 16, 0, 0, 0 });
			Done(inWriter, 0, 0);
		}

		private static void Batch(BinaryWriter inWriter, SqliteConnection inDatabase, string inSQL) {
			Match local_Paging = s_PagingBatch.Match(inSQL);
			// SQLite runs this text, so SQL Server syntax that SQLite lacks, such as TOP, fails
			// here although a real server accepts it.
			using (SqliteCommand local_Command = new SqliteCommand(local_Paging.Success ? local_Paging.Groups[1].Value : inSQL, inDatabase))
			using (SqliteDataReader local_Reader = local_Command.ExecuteReader()) {
				if (local_Paging.Success) {
					List<string[]> local_Rows = ReadRows(local_Reader);
					int local_CurRow = int.Parse(local_Paging.Groups[2].Value);
					int local_EndRow = int.Parse(local_Paging.Groups[3].Value);
					Fetch(inWriter, local_Reader, local_Rows, local_CurRow);
					while (++local_CurRow < local_EndRow && Fetch(inWriter, local_Reader, local_Rows, local_CurRow)) { }
				} else {
					do {
						if (local_Reader.FieldCount > 0)
							Result(inWriter, local_Reader, ReadRows(local_Reader));
					} while (local_Reader.NextResult());
				}
				Done(inWriter, local_Reader.RecordsAffected >= 0 ? 0x10 : 0, local_Reader.RecordsAffected);
			}
		}

		private static List<string[]> ReadRows(SqliteDataReader inReader) {
			List<string[]> local_Rows = new List<string[]>();
			while (inReader.Read()) {
				string[] local_Row = new string[inReader.FieldCount];
				for (int loop01 = 0; loop01 < local_Row.Length; loop01++)
					local_Row[loop01] = inReader.IsDBNull(loop01) ? null : Convert.ToString(inReader.GetValue(loop01), CultureInfo.InvariantCulture);
				local_Rows.Add(local_Row);
			}
			return local_Rows;
		}

		// one FETCH: a result set of the row at that position (counted from 1), or an empty one when there is none
		private static bool Fetch(BinaryWriter inWriter, SqliteDataReader inReader, List<string[]> inRows, int inPosition) {
			bool local_Found = inPosition >= 1 && inPosition <= inRows.Count;
			Result(inWriter, inReader, local_Found ? inRows.GetRange(inPosition - 1, 1) : new List<string[]>());
			return local_Found;
		}

		// COLMETADATA with every column NVARCHAR(4000), the ROWs and a DONE that says more follows
		private static void Result(BinaryWriter inWriter, SqliteDataReader inReader, List<string[]> inRows) {
			inWriter.Write((byte)0x81);
			inWriter.Write((ushort)inReader.FieldCount);
			for (int loop01 = 0; loop01 < inReader.FieldCount; loop01++) {
				inWriter.Write(new byte[] { 0, 0, 0, 0, 1, 0, 0xE7, 0x40, 0x1F, 0x09, 0x04, 0xD0, 0x00, 0x34, (byte)inReader.GetName(loop01).Length });
				inWriter.Write(inReader.GetName(loop01).ToCharArray());
			}
			foreach (string[] local_Row in inRows) {
				inWriter.Write((byte)0xD1);
				foreach (string local_Value in local_Row) {
					inWriter.Write((ushort)(local_Value == null ? 0xFFFF : local_Value.Length * 2));
					inWriter.Write((local_Value ?? string.Empty).ToCharArray());
				}
			}
			Done(inWriter, 0x11, inRows.Count);
		}

		// TM_BEGIN_XACT 5, TM_COMMIT_XACT 7, TM_ROLLBACK_XACT 8: ENVCHANGE 8, 9 or 10 with the transaction's descriptor
		private static void TransactionManager(BinaryWriter inWriter, SqliteConnection inDatabase, int inRequest) {
			bool local_Begin = inRequest == 5;
			new SqliteCommand(local_Begin ? "BEGIN" : inRequest == 7 ? "COMMIT" : "ROLLBACK", inDatabase).ExecuteNonQuery();
			inWriter.Write(new byte[] { 0xE3, 11, 0, (byte)(local_Begin ? 8 : inRequest == 7 ? 9 : 10), (byte)(local_Begin ? 8 : 0) });
			if (!local_Begin)
				inWriter.Write((byte)8);
			// Every transaction gets descriptor 1, whereas SQL Server gives each transaction its
			// own.
			inWriter.Write(1L);
			if (local_Begin)
				inWriter.Write((byte)0);
			Done(inWriter, 0, 0);
		}

		private static void Error(BinaryWriter inWriter, string inMessage) {
			inWriter.Write((byte)0xAA);
			inWriter.Write((ushort)(16 + inMessage.Length * 2));
			// Every failure goes out as error 50000, state 1, class 16 with SQLite's message,
			// whereas SQL Server sends the error's own number, state and class.
			inWriter.Write(50000);
			inWriter.Write(new byte[] { 1, 16 });
			inWriter.Write((ushort)inMessage.Length);
			inWriter.Write(inMessage.ToCharArray());
			inWriter.Write(new byte[] { 0, 0, 1, 0, 0, 0 });
			Done(inWriter, 2, 0);
		}

		private static void Done(BinaryWriter inWriter, int inStatus, long inCount) {
			inWriter.Write((byte)0xFD);
			inWriter.Write((ushort)inStatus);
			inWriter.Write((ushort)0);
			inWriter.Write(inCount);
		}
	}
}
