/*
 * Maps rows of the Member table to objects and back. Each instance gives the base class lambdas
 * that build its Insert, Update and Delete SQL from the property values at the moment of the call,
 * plus steps that clear the fields and put back the kept ones. Both constructors call
 * SetInterfaces first and Keep last, so the kept copies match the values as made or as read. The
 * static readers give GetTBL a delegate that builds a Member from each reader row, while
 * FindByName returns the rows as column-to-text dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using lorrevia.com.Bridge.Common;
using lorrevia.com.Bridge.DB;

namespace lorrevia.com.Bridge.Example {
	public class Member : DBTableSQLBase {
		private const string c_TableName = "Member";
		private const string c_SelectAll = "Select * From " + c_TableName + " Order By MemberID";
		public const string c_CreateTable = "Create Table " + c_TableName + " (MemberID int Primary Key, Name nvarchar(100), UpdatedAt datetime)";

		public int MemberID { get; set; }
		public string Name { get; set; }
		public UTCDateTime UpdatedAt { get; set; }
		// the values as read or made, which RecoverInterface puts back
		private string m_KeptName;
		private UTCDateTime m_KeptUpdatedAt;

		public Member(int inMemberID, string inName) : base() {
			SetInterfaces();
			Clear();
			MemberID = inMemberID;
			Name = inName;
			Keep();
		}

		private Member(DBReaderBase inReader) : base(inReader) {
			SetInterfaces();
			// Every column arrives as text, so the key is parsed back; a NULL key would make
			// int.Parse throw.
			MemberID = int.Parse(inReader.GetDBString("MemberID"));
			Name = inReader.GetDBString("Name");
			string local_UpdatedAt = inReader.GetDBString("UpdatedAt");
			// A NULL UpdatedAt becomes InitialDateTime; any other text is parsed with the
			// invariant culture, matching the invariant text DBReaderSQL gives.
			UpdatedAt = local_UpdatedAt == null ? UTCDateTime.InitialDateTime : new UTCDateTime(DateTime.Parse(local_UpdatedAt, CultureInfo.InvariantCulture));
			Keep();
		}

		private void Keep() {
			m_KeptName = Name;
			m_KeptUpdatedAt = UpdatedAt;
		}

		private void SetInterfaces() {
			InsertInterface = () => string.Format("Insert Into {0} (MemberID, Name, UpdatedAt) Values ({1}, {2}, {3})", c_TableName, SetDBInt(MemberID), SetDBString_Null(Name), SetDBUTCDateTime_Null(UpdatedAt));
			// The arguments keep Insert's order, so {1} is MemberID and appears only in the Where:
			// an update never changes the key.
			UpdateInterface = () => string.Format("Update {0} Set Name = {2}, UpdatedAt = {3} Where MemberID = {1}", c_TableName, SetDBInt(MemberID), SetDBString_Null(Name), SetDBUTCDateTime_Null(UpdatedAt));
			DeleteInterface = () => string.Format("Delete From {0} Where MemberID = {1}", c_TableName, SetDBInt(MemberID));
			ClearInterface = () => {
				MemberID = 0;
				Name = null;
				UpdatedAt = UTCDateTime.InitialDateTime;
			};
			RecoverInterface = () => {
				Name = m_KeptName;
				UpdatedAt = m_KeptUpdatedAt;
			};
		}

		public static Member Get(int inMemberID, DBConnectionBase inConnection) {
			return (Member)GetTBL(string.Format(c_UniqueSelect, c_TableName, "MemberID", SetDBInt(inMemberID)), inConnection, local_Reader => new Member(local_Reader)).SingleOrDefault();
		}
		public static Member[] GetAll(DBConnectionBase inConnection) {
			return GetTBL(c_SelectAll, inConnection, local_Reader => new Member(local_Reader)).Cast<Member>().ToArray();
		}
		public static Member[] GetPage(int inRowNumber, int inOffset, DBConnectionBase inConnection) {
			// inRowNumber counts from 1 and inOffset is the number of rows: with members 1 to 5,
			// (2, 3) gives 2, 3 and 4, and (1, 0) gives none.
			return GetTBL(c_SelectAll, inRowNumber, inOffset, inConnection, local_Reader => new Member(local_Reader)).Cast<Member>().ToArray();
		}
		// inPattern as in DOS: * any text, ? one character
		public static Dictionary<string, string>[] FindByName(string inPattern, DBConnectionBase inConnection) {
			return ExecuteQuery("Select * From " + c_TableName + " Where Name " + LikeSQL_DOS(inPattern) + " Order By MemberID", inConnection);
		}

		public override string ToString() {
			return MemberID + " " + Name + " " + SetDBUTCDateTime_Null(UpdatedAt);
		}
	}
}
