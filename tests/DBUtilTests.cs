using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Npgsql;
using SelveVia.DB;
using SelveVia.Encrypt;
using Xunit;

namespace Tests
{
    public class DBUtilTests
    {
        static string Env(string name, string fallback)
        {
            // An environment variable overrides the fallback, so the CRUD tests can reach servers
            // other than local ones.
            return Environment.GetEnvironmentVariable(name) ?? fallback;
        }

        static DBUtil PostgreSQL()
        {
            // These are the usual libpq variable names. DBCS carries the database name, as the
            // connection-string cases show.
            return new DBUtil
            {
                DBMSType = DBUtil.DBMSTypes.POSTGRE,
                DBAddress = Env("PGHOST", "127.0.0.1"),
                DBPort = Env("PGPORT", "5432"),
                DBID = Env("PGUSER", "selvevia"),
                DBPwd = Env("PGPASSWORD", "selvevia"),
                DBCS = Env("PGDATABASE", "selvevia")
            };
        }

        // The MS-SQL stand-in (stubs/MsSqlServer) that tests/run.sh starts, or the server MSSQLHOST and MSSQLPORT name
        static DBUtil MsSql()
        {
            return new DBUtil
            {
                DBMSType = DBUtil.DBMSTypes.MSSQL,
                DBAddress = Env("MSSQLHOST", "127.0.0.1"),
                DBPort = Env("MSSQLPORT", "1433"),
                DBID = "sa",
                DBPwd = "selvevia",
                DBCS = "selvevia"
            };
        }

        /// <summary>
        /// The formats are pinned exactly. The port follows a comma for MSSQL, as in "db,1433", and
        /// comes as "db:1433/scan" for Oracle. Only PostgreSQL adds TIMEOUT=10, and only Oracle
        /// sets Persist Security Info=False.
        /// </summary>
        [Theory]
        [InlineData(DBUtil.DBMSTypes.MSSQL, "Data Source=db,1433;Initial Catalog=scan;Persist Security Info=True;User ID=sa;Password=pw;")]
        [InlineData(DBUtil.DBMSTypes.OleDbMSSQL, "Provider=SQLOLEDB.1;Data Source=db,1433;Initial Catalog=scan;Persist Security Info=True;User ID=sa;Password=pw;")]
        [InlineData(DBUtil.DBMSTypes.ORACLE, "Provider=OraOLEDB.Oracle.1;Data Source=db:1433/scan;Persist Security Info=False;User ID=sa;Password=pw;")]
        [InlineData(DBUtil.DBMSTypes.POSTGRE, "Server=db;Port=1433;User Id=sa;Password=pw;Database=scan;TIMEOUT=10")]
        public void MakesTheConnectionStringOfEachDBMS(DBUtil.DBMSTypes type, string expected)
        {
            DBUtil db = new DBUtil { DBMSType = type, DBAddress = "db", DBPort = "1433", DBCS = "scan", DBID = "sa", DBPwd = "pw" };

            Assert.Equal(expected, db.GetDBConnectionStr);
        }

        [Fact]
        public void BuildsInsertUpdateAndDeleteQueries()
        {
            DBUtil db = new DBUtil();
            List<string> columns = new List<string> { "id", "name" };

            // Each parameter is named @column, so the dictionary keys passed to InsertData must
            // also be valid parameter names.
            Assert.Equal("insert into box(id,name) values(@id,@name)", db.Make_Insert_Query(columns, "box"));
            // With a single key column, that key is also kept in the SET list. An empty key drops
            // the WHERE clause, so every row is updated.
            Assert.Equal("update box set id=@id,name=@name where id=@id", db.Make_Update_Query(columns, "box", "id"));
            Assert.Equal("update box set id=@id,name=@name", db.Make_Update_Query(columns, "box", ""));
            // In the list overload the key columns are left out of SET and joined with "and".
            Assert.Equal("update box set name=@name where id=@id and kind=@kind", db.Make_Update_Query(new List<string> { "name" }, "box", new List<string> { "id", "kind" }));
            // The spacing and trailing space are part of the expected text. An empty column list
            // gives no WHERE clause, so the delete matches every row.
            Assert.Equal("delete from box where id = @id and name = @name ", db.Make_Delete_Query(columns, "box"));
            Assert.Equal("delete from box ", db.Make_Delete_Query(new List<string>(), "box"));
        }

        [Fact]
        public void ReadsTheEncryptedPropertiesFile()
        {
            // The values must be encrypted with the key and modes that GetCommonDBProperties
            // decrypts with. Only dbType is stored unencrypted.
            AES256Chiper chiper = new AES256Chiper("<PLACEHOLDER-KEY-32-CHARACTERS!>") { usePasswordDeriveBytes = false, useCylarelIV = true };
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, new[]
            {
                "dbType=POSTGRE-SQL",
                "dbIP=" + chiper.EncryptStringAES256Base64("pg-primary.scan.example.local"),
                "dbPort=" + chiper.EncryptStringAES256Base64("5432"),
                "dbName=" + chiper.EncryptStringAES256Base64("scan"),
                "adminID=" + chiper.EncryptStringAES256Base64("admin"),
                "adminPW=" + chiper.EncryptStringAES256Base64("pass=word")
            });

            DBUtil db = new DBUtil();
            db.GetCommonDBProperties(path);
            File.Delete(path);

            Assert.Equal(DBUtil.DBMSTypes.POSTGRE, db.DBMSType);
            Assert.Equal("pg-primary.scan.example.local", db.DBAddress);
            Assert.Equal("5432", db.DBPort);
            Assert.Equal("scan", db.DBCS);
            Assert.Equal("admin", db.DBID);
            // The password contains "=", so each line has to be split only at its first "=".
            Assert.Equal("pass=word", db.DBPwd);

            // The usual spelling of the name, upper-cased, names PostgreSQL too
            File.WriteAllLines(path, new[] { "dbType=PostgreSQL" });
            DBUtil named = new DBUtil();
            named.GetCommonDBProperties(path);
            File.Delete(path);
            Assert.Equal(DBUtil.DBMSTypes.POSTGRE, named.DBMSType);

            // The file was already deleted above, so this reads a missing path. The test expects
            // exactly Exception carrying this message.
            Exception error = Assert.Throws<Exception>(() => new DBUtil().GetCommonDBProperties(path));
            Assert.Equal("공통 프로퍼티 정보가 잘못되었습니다", error.Message);
        }

        [Fact]
        public void RunsCrudOnPostgreSQL()
        {
            DBUtil db = PostgreSQL();
            using NpgsqlConnection connection = new NpgsqlConnection(db.GetDBConnectionStr);
            connection.Open();

            // Dropping first means a table left behind by a failed run does not break the create.
            db.ExecuteNonQuery(connection, "drop table if exists scan_box_test");
            db.ExecuteNonQuery(connection, "create table scan_box_test(id integer primary key, name text, kind integer)");

            Assert.Equal(1, db.InsertData(connection, new Dictionary<string, object> { { "id", 1 }, { "name", "first" }, { "kind", 0 } }, "scan_box_test"));
            Assert.Equal(1, db.InsertData(connection, new Dictionary<string, object> { { "id", 2 }, { "name", "second" }, { "kind", 0 } }, "scan_box_test"));

            // This overload takes the key column's value from the same dictionary as the values it
            // sets.
            Assert.Equal(1, db.UpdateData(connection, new Dictionary<string, object> { { "id", 1 }, { "name", "renamed" } }, "scan_box_test", "id"));
            // This overload takes the WHERE values from a dictionary separate from the SET values.
            Assert.Equal(1, db.UpdateData(connection, new Dictionary<string, object> { { "kind", 7 } }, "scan_box_test", new Dictionary<string, object> { { "id", 2 } }));

            var rows = db.SelectData(connection, "select id, name, kind from scan_box_test order by id").ToList();
            Assert.Equal(2, rows.Count);
            Assert.Equal("renamed", rows[0]["name"]);
            // PostgreSQL gives integer columns back as int. Assert.Equal compares boxed types, so
            // 7L would fail here.
            Assert.Equal(7, rows[1]["kind"]);

            Assert.Equal(1, db.DeleteData(connection, new Dictionary<string, object> { { "id", 1 } }, "scan_box_test"));
            // A null filter deletes every row, and exactly one row remains at this point.
            Assert.Equal(1, db.DeleteData(connection, null, "scan_box_test"));
            Assert.Empty(db.SelectData(connection, "select * from scan_box_test"));

            db.ExecuteNonQuery(connection, "drop table scan_box_test");
        }

        [Fact]
        public void RunsCrudOnMsSql()
        {
            DBUtil db = MsSql();
            using SqlConnection connection = new SqlConnection(db.GetDBConnectionStr);
            connection.Open();

            db.ExecuteNonQuery(connection, "drop table if exists scan_box_test");
            db.ExecuteNonQuery(connection, "create table scan_box_test(id integer primary key, name text, kind integer)");

            // Korean text checks that non-ASCII characters round-trip through the text column.
            Assert.Equal(1, db.InsertData(connection, new Dictionary<string, object> { { "id", 1 }, { "name", "스캔 상자" }, { "kind", 0 } }, "scan_box_test"));
            Assert.Equal(1, db.InsertData(connection, new Dictionary<string, object> { { "id", 2 }, { "name", "second" }, { "kind", 0 } }, "scan_box_test"));
            Assert.Equal(1, db.InsertData(connection, new Dictionary<string, object> { { "id", 3 }, { "name", "third" }, { "kind", 0 } }, "scan_box_test"));

            Assert.Equal(1, db.UpdateData(connection, new Dictionary<string, object> { { "id", 1 }, { "name", "바뀐 상자" } }, "scan_box_test", "id"));
            Assert.Equal(1, db.UpdateData(connection, new Dictionary<string, object> { { "kind", 7 } }, "scan_box_test", new Dictionary<string, object> { { "id", 2 } }));
            Assert.Equal(1, db.DeleteData(connection, new Dictionary<string, object> { { "id", 3 } }, "scan_box_test"));

            var rows = db.SelectData(connection, "select id, name, kind from scan_box_test order by id").ToList();
            Assert.Equal(2, rows.Count);
            // On this MSSQL server, integer columns come back as long, so the expected values
            // carry the L suffix.
            Assert.Equal(1L, rows[0]["id"]);
            Assert.Equal("바뀐 상자", rows[0]["name"]);
            Assert.Equal(7L, rows[1]["kind"]);
        }

        [Fact]
        public void InsertIntoAMissingMsSqlTableThrows()
        {
            DBUtil db = MsSql();
            using SqlConnection connection = new SqlConnection(db.GetDBConnectionStr);
            connection.Open();

            // The SqlException reaches the caller unwrapped, and its message names the missing
            // table.
            SqlException error = Assert.Throws<SqlException>(() => db.InsertData(connection, new Dictionary<string, object> { { "id", 1 } }, "no_such_box"));
            Assert.Contains("no_such_box", error.Message);
        }
    }
}
