/*
 * Holds the settings for one database, builds a connection string from them, and runs
 * parameterised select, insert, update and delete statements over SqlClient or Npgsql connections.
 * GetCommonDBProperties fills the settings from a key=value file. Its values are Base64 AES text,
 * decrypted with AES256Chiper. GetDBConnectionStr turns the current settings into a string each
 * time it is read. The insert, update and delete methods share the Make_*_Query builders, which
 * name every placeholder '@' plus its column, and then bind one parameter per dictionary entry
 * under that same name. The caller supplies an open connection and keeps ownership of it; no
 * method here opens or closes one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using SelveVia.Encrypt;
using Npgsql;

namespace SelveVia.DB
{
    public class DBUtil
    {
        /// <summary>
        /// The chosen member selects the string format in makeconn_str; a new instance starts as
        /// MSSQL because it is the first member and so the default value.
        /// </summary>
        public enum DBMSTypes { MSSQL, ORACLE, OleDbMSSQL, POSTGRE }

        string _ip;
        string _port;
        string _Catalog;
        string _id;
        string _pwd;

        /// <summary>
        /// Written only by makeconn_str, so it holds the string from the last read of
        /// GetDBConnectionStr and does not follow later property changes until the next read.
        /// </summary>
        string connstr;
        DBMSTypes dbmstype;

        public string DBID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string DBPwd
        {
            get { return _pwd; }
            set { _pwd = value; }
        }

        public string DBAddress
        {
            get { return _ip; }
            set { _ip = value; }
        }

        public string DBPort
        {
            get { return _port; }
            set { _port = value; }
        }

        public string DBCS
        {
            get { return _Catalog; }
            set { _Catalog = value; }
        }

        public DBMSTypes DBMSType
        {
            get { return dbmstype; }
            set { dbmstype = value; }
        }

        /// <summary>
        /// Rebuilds the string on every read from the current fields, so settings changed after an
        /// earlier read are picked up; throws ArgumentException if DBMSType holds a value outside
        /// the enum.
        /// </summary>
        public string GetDBConnectionStr
        {
            get
            {
                makeconn_str(dbmstype);
                return connstr;
            }
        }

        private void makeconn_str(DBMSTypes dbmstype)
        {
            switch (dbmstype)
            {
                // Both SQL Server forms put the port after a comma inside Data Source, as in
                // dbhost,1433.
                case DBMSTypes.OleDbMSSQL:
                    connstr = 
                        string.Format("Provider=SQLOLEDB.1;Data Source={0},{1};Initial Catalog={2};Persist Security Info=True;User ID={3};Password={4};",
                        _ip, _port, _Catalog, _id, _pwd);
                    break;
                case DBMSTypes.MSSQL:
                    connstr =
                    string.Format("Data Source={0},{1};Initial Catalog={2};Persist Security Info=True;User ID={3};Password={4};",
                    _ip, _port, _Catalog, _id, _pwd);
                    break;
                // Oracle takes host:port/catalog, so the catalog becomes the part after the slash.
                case DBMSTypes.ORACLE:
                    connstr =
                    string.Format("Provider=OraOLEDB.Oracle.1;Data Source={0}:{1}/{2};Persist Security Info=False;User ID={3};Password={4};",
                    _ip, _port, _Catalog, _id, _pwd);
                    break;
                // The arguments are used out of order here: {2} is the catalog (Database) and {3},
                // {4} are id and password, so host dbhost, port 5432, catalog app gives
                // Server=dbhost;Port=5432;User Id=..;Password=..;Database=app;TIMEOUT=10.
                case DBMSTypes.POSTGRE:
                    connstr = 
                    string.Format("Server={0};Port={1};User Id={3};Password={4};Database={2};TIMEOUT=10",
                    _ip, _port, _Catalog, _id, _pwd);
                    break;
                // Reached only when an integer that names no member is cast to DBMSTypes.
                default:
                    throw new ArgumentException("Not Found DBType");
            }
        }

        public String Make_Insert_Query(List<String> column_name, String tableName)
        {
            // For columns [a, b] this builds insert into T(a,b) values(@a,@b); the placeholders
            // match the parameters InsertData adds from the same dictionary keys.
            string query =
                string.Format("insert into {0}(", tableName);
            string columns = "";
            string parametercolumns = "";
            foreach (string col in column_name)
            {
                columns += col + ",";
                parametercolumns += "@" + col + ",";
            }
            // Drops the trailing comma left by the loop; an empty column list leaves both strings
            // empty, so Substring(0, -1) throws ArgumentOutOfRangeException.
            columns = columns.Substring(0, columns.Length - 1);
            parametercolumns = parametercolumns.Substring(0, parametercolumns.Length - 1);
            query += columns + ") values(" + parametercolumns + ")";

            return query;
        }

        //컬럼 업데이트후 where 절에 해당태이블 키값넘겨줘야함
        public String Make_Update_Query(List<String> column_name, String tableName, String wherecol)
        {
            // For columns [name, age] and wherecol id this returns update T set
            // name=@name,age=@age where id=@id.
            string query = string.Format("update {0} set ", tableName);

            foreach (var item in column_name)
            {
                query += string.Format("{0}=@{0},", item);
            }
            // Removes the last comma; with no columns it removes the space after set instead, and
            // nothing throws.
            query = query.Substring(0, query.Length - 1);
            // An empty wherecol adds no where clause, so the statement updates every row; a null
            // wherecol throws NullReferenceException here. UpdateData binds only its set
            // dictionary, so the key column must also be one of the set columns for @wherecol to
            // get a value.
            if (wherecol.Length > 0)
                query += string.Format(" where {0}=@{0}", wherecol);

            return query;
        }

        //컬럼 업데이트후 where 절에 해당태이블 키값넘겨줘야함
        public String Make_Update_Query(List<String> column_name, String tableName, List<String> wherecol)
        {
            // The set clause is built as in the single-key overload; each where column then
            // becomes name=@name, joined with and.
            string query = string.Format("update {0} set ", tableName);

            foreach (var item in column_name)
            {
                query += string.Format("{0}=@{0},", item);
            }
            query = query.Substring(0, query.Length - 1);

            // An empty where list adds no where clause, so every row is updated.
            if (wherecol.Count > 0)
            {
                query += " where";
                foreach (var item in wherecol)
                {
                    query += string.Format(" {0}=@{0} and", item);
                }

                // Cuts the trailing ' and' (four characters): [id, seq] gives ' where id=@id and
                // seq=@seq and' before the cut and ' where id=@id and seq=@seq' after it.
                query = query.Substring(0, query.Length - 4);
            }

            return query;
        }

        public String Make_Delete_Query(List<String> column_name, String tableName)
        {
            string query = string.Format("delete from {0} ", tableName);

            // An empty list gives delete from T with no where clause, which removes every row;
            // DeleteData passes an empty list when its dictionary is null or empty.
            if (column_name.Count > 0)
            {
                query += "where ";
                foreach (var item in column_name)
                {
                    query += string.Format("{0} = @{0} and ", item);
                }
                // Each condition was written as 'col = @col and ', so cutting four characters
                // removes 'and ' and leaves one trailing space: [id] gives delete from T where id
                // = @id followed by a space.
                query = query.Substring(0, query.Length - 4);
            }

            return query;
        }

        /// <summary>
        /// 공통 프로퍼티 파일을 읽어 암호화된 DB 접속 정보를 설정한다.
        /// </summary>
        public void GetCommonDBProperties(string propertiePath)
        {
            // Keys are matched exactly and case-sensitively, with no trimming, so a line written
            // as dbIP = value, with spaces around the sign, is not recognised.
            const string ASSIGNSYMBOL = "=";

            const string DBTYPE = "dbType";
            const string DBIP = "dbIP";
            const string DBNAME = "dbName";
            const string DBPORT = "dbPort";
            const string ADMINID = "adminID";
            const string ADMINPW = "adminPW";

            try
            {
                // Key derivation is switched off, so this string is used directly as the key: its
                // UTF-8 byte length must be a valid AES key size, and the fixed-IV flag must match
                // how the file values were encrypted.
                AES256Chiper chiper = new AES256Chiper("<PLACEHOLDER-KEY-32-CHARACTERS!>");
                chiper.usePasswordDeriveBytes = false;
                chiper.useCylarelIV = true;
                // A missing or unreadable file throws and ends in the generic exception below;
                // when a key repeats, the later line overwrites the earlier one.
                string[] lineParsers = System.IO.File.ReadAllLines(propertiePath);

                foreach (string line in lineParsers)
                {
                    // '=' has no special meaning in a regular expression, so this is a plain
                    // split; a line without '=' gives one piece and is skipped.
                    var paserline = Regex.Split(line, ASSIGNSYMBOL);

                    if (paserline.Count() >= 2)
                    {
                        switch (paserline[0])
                        {
                            case DBTYPE:
                                // Only the two MSSQL and two PostgreSQL spellings are recognised,
                                // compared after upper-casing; any other value leaves DBMSType
                                // unchanged. This value is read as plain text, not decrypted.
                                switch (paserline[1].ToUpper())
                                {
                                    case "MS-SQL":
                                    case "MSSQL":
                                        DBMSType = DBMSTypes.MSSQL;
                                        break;
                                    case "POSTGRESQL":
                                    case "POSTGRE-SQL":
                                        DBMSType = DBMSTypes.POSTGRE;
                                        break;
                                }
                                break;

                            case DBIP:
                                // Rejoins everything after the key. The split removed each '=',
                                // and the Base64 padding at the end of a value becomes empty
                                // pieces, which are put back as '='. For dbIP=ab== the pieces are
                                // dbIP, ab, '', '' and the result is ab==. An '=' between two
                                // non-empty pieces is not restored.
                                string dbIP = string.Empty;
                                int assignIPCount = 0;
                                foreach (var item in paserline)
                                {
                                    string part = item;
                                    if (assignIPCount > 0)
                                    {
                                        if (item.Length.Equals(0))
                                        {
                                            part = ASSIGNSYMBOL;
                                        }
                                        dbIP += part;
                                    }
                                    assignIPCount++;
                                }
                                // Bad Base64, a wrong key length or a failed decryption all throw
                                // into the catch below.
                                DBAddress = chiper.DecryptStringAES256Base64(dbIP);
                                break;

                            case DBPORT:
                                // Same rejoining of the split pieces as for dbIP.
                                string dbPort = string.Empty;
                                int assignPortCount = 0;
                                foreach (var item in paserline)
                                {
                                    string part = item;
                                    if (assignPortCount > 0)
                                    {
                                        if (item.Length.Equals(0))
                                        {
                                            part = ASSIGNSYMBOL;
                                        }
                                        dbPort += part;
                                    }
                                    assignPortCount++;
                                }
                                // The decrypted port stays a string and goes into the connection
                                // string unchanged, with no number check.
                                DBPort =  chiper.DecryptStringAES256Base64(dbPort);
                                break;

                            case DBNAME:
                                // Same rejoining of the split pieces as for dbIP.
                                string dbName = string.Empty;
                                int assignNameCount = 0;
                                foreach (var item in paserline)
                                {
                                    string part = item;
                                    if (assignNameCount > 0)
                                    {
                                        if (item.Length.Equals(0))
                                        {
                                            part = ASSIGNSYMBOL;
                                        }
                                        dbName += part;
                                    }
                                    assignNameCount++;
                                }
                                // The decrypted name becomes the catalog: Initial Catalog for SQL
                                // Server, the part after the slash for Oracle, or Database for
                                // Postgres.
                                DBCS = chiper.DecryptStringAES256Base64(dbName);
                                break;

                            case ADMINID:
                                string adminID = string.Empty;
                                int assignAdminIDCount = 0;
                                foreach (var item in paserline)
                                {
                                    string part = item;
                                    if (assignAdminIDCount > 0)
                                    {
                                        if (item.Length.Equals(0))
                                        {
                                            part = ASSIGNSYMBOL;
                                        }
                                        adminID += part;
                                    }
                                    assignAdminIDCount++;
                                }
                                // The decrypted id fills User ID in every connection string
                                // format.
                                DBID = chiper.DecryptStringAES256Base64(adminID);
                                break;

                            case ADMINPW:
                                string adminPW = string.Empty;
                                int assignAdminPWCount = 0;
                                foreach (var item in paserline)
                                {
                                    string part = item;
                                    if (assignAdminPWCount > 0)
                                    {
                                        if (item.Length.Equals(0))
                                        {
                                            part = ASSIGNSYMBOL;
                                        }
                                        adminPW += part;
                                    }
                                    assignAdminPWCount++;
                                }
                                // The decrypted password is kept as plain text and written into
                                // the connection string on each read of GetDBConnectionStr.
                                DBPwd = chiper.DecryptStringAES256Base64(adminPW);
                                break;
                        }
                    }
                }
            }
            catch
            {
                // Every failure, from reading the file to decrypting a value, becomes this one
                // exception without the original as inner exception. Settings parsed from lines
                // before the failing one stay set.
                throw new Exception("공통 프로퍼티 정보가 잘못되었습니다");
            }
        }

        /// <summary>
        /// Each row becomes a dictionary keyed by column name. A result with two columns of the
        /// same name makes Add throw ArgumentException, and SQL NULL values are stored as
        /// DBNull.Value.
        /// </summary>
        public LinkedList<Dictionary<string, Object>> SelectData(SqlConnection sqlConnection, string query)
        {
            LinkedList<Dictionary<string, Object>> retListDic =
                new LinkedList<Dictionary<string, object>>();

            // The command runs on the caller's connection, which must already be open.
            SqlCommand sqlCommand = sqlConnection.CreateCommand();
            sqlCommand.CommandText = query;
            using (SqlDataReader reader = sqlCommand.ExecuteReader())
            {
                while (reader.Read())
                {
                    Dictionary<string, Object> resultDic =
                        new Dictionary<string, object>();

                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        resultDic.Add(reader.GetName(i), reader.GetValue(i));
                    }

                    retListDic.AddLast(resultDic);
                }
            }

            return retListDic;
        }

        public int InsertData(SqlConnection sqlConnection, Dictionary<string, Object> dataInfo, string tableName)
        {
            // Parameter names come from the same keys as the column list, so each @col placeholder
            // gets exactly one value; the return value is the affected row count.
            string insertQuery = Make_Insert_Query(new List<string>(dataInfo.Keys), tableName);
            SqlCommand sqlCommand = sqlConnection.CreateCommand();
            sqlCommand.CommandText = insertQuery;

            foreach(var item in dataInfo)
            {
                sqlCommand.Parameters.AddWithValue(@"@" + item.Key, item.Value);
            }

            return sqlCommand.ExecuteNonQuery();
        }

        public int DeleteData(SqlConnection sqlConnection, Dictionary<string, Object> dataInfo, string tableName)
        {
            // A null dictionary is treated as no conditions, which produces a delete with no where
            // clause.
            if (dataInfo == null)
                dataInfo = new Dictionary<string, object>();
            string deleteQuery = Make_Delete_Query(new List<string>(dataInfo.Keys), tableName);
            SqlCommand sqlCommand = sqlConnection.CreateCommand();
            sqlCommand.CommandText = deleteQuery;

            foreach (var item in dataInfo)
            {
                sqlCommand.Parameters.AddWithValue(@"@" + item.Key, item.Value);
            }

            return sqlCommand.ExecuteNonQuery();
        }

        public int UpdateData(SqlConnection sqlConnection, Dictionary<string, Object> dataInfo, string tableName, string whereString)
        {
            // Only dataInfo is bound. With dataInfo {id:7, name:x} and whereString id, the
            // statement is update T set id=@id,name=@name where id=@id, and @id is bound once to
            // 7.
            string updateQuery = Make_Update_Query(new List<string>(dataInfo.Keys), tableName, whereString);
            SqlCommand sqlCommand = sqlConnection.CreateCommand();
            sqlCommand.CommandText = updateQuery;

            foreach (var item in dataInfo)
            {
                sqlCommand.Parameters.AddWithValue(@"@" + item.Key, item.Value);
            }

            return sqlCommand.ExecuteNonQuery();
        }

        public int UpdateData(SqlConnection sqlConnection, Dictionary<string, Object> dataInfo, string tableName, Dictionary<string, Object> whereColumns)
        {
            // Set values and where values are bound in two loops: data {name:x} and where {id:7}
            // give update T set name=@name where id=@id with @name=x and @id=7.
            string updateQuery = Make_Update_Query(new List<string>(dataInfo.Keys), tableName , new List<string>(whereColumns.Keys));
            SqlCommand sqlCommand = sqlConnection.CreateCommand();
            sqlCommand.CommandText = updateQuery;

            foreach (var item in dataInfo)
            {
                sqlCommand.Parameters.AddWithValue(@"@" + item.Key, item.Value);
            }

            foreach(var item in whereColumns)
            {
                sqlCommand.Parameters.AddWithValue(@"@" + item.Key, item.Value);
            }

            return sqlCommand.ExecuteNonQuery();
        }

        public int ExecuteNonQuery(SqlConnection sqlConnection, string query)
        {
            // Runs the text as given, with no parameters, and returns the affected row count.
            SqlCommand sqlCommand = sqlConnection.CreateCommand();
            sqlCommand.CommandText = query;

            return sqlCommand.ExecuteNonQuery();
        }

        #region PostgreSQL

        //PostgreDB 사용
        //db Select문 날려서 받은 Data 셋을 객체에 담음
        public LinkedList<Dictionary<string, Object>> SelectData(NpgsqlConnection pgConnection, string query)
        {
            // Maps rows to dictionaries exactly as the SqlClient overload does, but over an Npgsql
            // reader.
            LinkedList<Dictionary<string, Object>> retListDic =
                new LinkedList<Dictionary<string, object>>();

            NpgsqlCommand sqlCommand = pgConnection.CreateCommand();
            sqlCommand.CommandText = query;
            using (NpgsqlDataReader reader = sqlCommand.ExecuteReader())
            {
                while (reader.Read())
                {
                    Dictionary<string, Object> resultDic =
                        new Dictionary<string, object>();

                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        resultDic.Add(reader.GetName(i), reader.GetValue(i));
                    }

                    retListDic.AddLast(resultDic);
                }
            }

            return retListDic;
        }

        //PostgreDB 사용
        //Insert문 날림
        public int InsertData(NpgsqlConnection pgConnection, Dictionary<string, Object> dataInfo, string tableName)
        {
            // Uses the same '@' placeholder builder; Npgsql binds parameters named with '@' in the
            // command text.
            string insertQuery = Make_Insert_Query(new List<string>(dataInfo.Keys), tableName);
            NpgsqlCommand sqlCommand = pgConnection.CreateCommand();
            sqlCommand.CommandText = insertQuery;

            foreach (var item in dataInfo)
            {
                sqlCommand.Parameters.AddWithValue(@"@" + item.Key, item.Value);
            }

            return sqlCommand.ExecuteNonQuery();
        }

        //PostgreDB 사용
        //Delete문 날림
        public int DeleteData(NpgsqlConnection pgConnection, Dictionary<string, Object> dataInfo, string tableName)
        {
            // As in the SqlClient version, a null dictionary becomes a delete with no where
            // clause.
            if (dataInfo == null)
                dataInfo = new Dictionary<string, object>();
            string deleteQuery = Make_Delete_Query(new List<string>(dataInfo.Keys), tableName);
            NpgsqlCommand sqlCommand = pgConnection.CreateCommand();
            sqlCommand.CommandText = deleteQuery;

            foreach (var item in dataInfo)
            {
                sqlCommand.Parameters.AddWithValue(@"@" + item.Key, item.Value);
            }

            return sqlCommand.ExecuteNonQuery();
        }

        //PostgreDB 사용
        //update문 날림
        public int UpdateData(NpgsqlConnection pgConnection, Dictionary<string, Object> dataInfo, string tableName, string whereString)
        {
            // The where column must also be a key of dataInfo, because only dataInfo is bound.
            string updateQuery = Make_Update_Query(new List<string>(dataInfo.Keys), tableName, whereString);
            NpgsqlCommand sqlCommand = pgConnection.CreateCommand();
            sqlCommand.CommandText = updateQuery;

            foreach (var item in dataInfo)
            {
                sqlCommand.Parameters.AddWithValue(@"@" + item.Key, item.Value);
            }

            return sqlCommand.ExecuteNonQuery();
        }

        //PostgreDB 사용
        //update문 날림
        public int UpdateData(NpgsqlConnection pgConnection, Dictionary<string, Object> dataInfo, string tableName, Dictionary<string, Object> whereColumns)
        {
            // Set values and where values are bound separately, as in the SqlClient overload.
            string updateQuery = Make_Update_Query(new List<string>(dataInfo.Keys), tableName, new List<string>(whereColumns.Keys));
            NpgsqlCommand sqlCommand = pgConnection.CreateCommand();
            sqlCommand.CommandText = updateQuery;

            foreach (var item in dataInfo)
            {
                sqlCommand.Parameters.AddWithValue(@"@" + item.Key, item.Value);
            }

            foreach (var item in whereColumns)
            {
                sqlCommand.Parameters.AddWithValue(@"@" + item.Key, item.Value);
            }

            return sqlCommand.ExecuteNonQuery();
        }

        //PostgreDB 사용
        //Query를 단순히 날림
        public int ExecuteNonQuery(NpgsqlConnection pgConnection, string query)
        {
            // Runs the text unparameterised on the open Npgsql connection.
            NpgsqlCommand sqlCommand = pgConnection.CreateCommand();
            sqlCommand.CommandText = query;

            return sqlCommand.ExecuteNonQuery();
        }

        #endregion
    }
}
