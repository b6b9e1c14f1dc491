/*
 * Reads an SQLite file named OidMap.db from the application's base directory and turns its rows
 * into strings or an OidStruct. Each public query method opens its own connection, runs a fixed
 * SQL statement, reads the rows and closes. The connection string is the only state shared between
 * calls. GetOidList is the main path: it counts model_info rows that match the device's system
 * name, searches with the text Model_Default when none does, and uses GetColName to add the OID
 * columns for the requested info type.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using WisdomLib;


namespace WisdomLib
{
    public class SqliteUtil
    {
        /// <summary>
        /// BaseDirectory normally ends with a directory separator, so the file name is appended
        /// directly. For example, a base of C:\App\ gives Data Source=C:\App\OidMap.db.
        /// </summary>
        private String connStr = String.Format("Data Source={0}OidMap.db",AppDomain.CurrentDomain.BaseDirectory);

        /// <summary>
        /// Returns the CLR version string from Environment.Version. Nothing is read from the
        /// database.
        /// </summary>
        public String GetNet()
        {
            String ver = Environment.Version.ToString();

            return ver;
        }

        /// <summary>
        /// Joins the config_value of every config_info row, each followed by a comma and a space.
        /// Two rows a and b give "a, b, ", and an empty table gives an empty string.
        /// </summary>
        public String SeleteTest()
        {
            String result = "";

            using (var conn = new SQLiteConnection(connStr))
            {
                conn.Open();
                String query = "SELECT * FROM config_info";
                SQLiteCommand command = new SQLiteCommand(query, conn);
                SQLiteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    result += reader["config_value"] + ", ";
                }
                reader.Close();
                conn.Close();
            }
            return result;
        }

        /// <summary>
        /// Appends config_value from every row keyed oid_version, with no separator. One row gives
        /// its value unchanged, and no matching row gives an empty string.
        /// </summary>
        public String GetOidVersionInfo()
        {
            StringBuilder result = new StringBuilder();

            using (SQLiteConnection conn = new SQLiteConnection(connStr))
            {
                conn.Open();

                String query = "SELECT config_value FROM config_info WHERE config_key = 'oid_version'";
                SQLiteCommand command = new SQLiteCommand(query, conn);
                SQLiteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    result.Append(reader["config_value"]);
                }

                reader.Close();
                conn.Close();
            }

            return result.ToString();
        }
        
        /// <summary>
        /// Lists each distinct model_name from oid_map, each ended by a newline. The query has no
        /// ORDER BY, so the order is whatever SQLite returns.
        /// </summary>
        public String DeviceModelList()
        {
            StringBuilder result = new StringBuilder();

            using (SQLiteConnection conn = new SQLiteConnection(connStr))
            {
                conn.Open();

                String query = "SELECT distinct model_name FROM oid_map";
                SQLiteCommand command = new SQLiteCommand(query, conn);
                SQLiteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    result.Append(reader["model_name"]).Append("\n");
                }

                reader.Close();
                conn.Close();
            }

            return result.ToString();
        }

        /// <summary>
        /// Builds the column list that GetOidList appends after its first selected column, which is
        /// why it begins with a comma. The common device and print columns are always included. The
        /// values status, toner and counter each add their own group, compared case-sensitively;
        /// any other infoType gets only the common columns. ifnull makes each missing OID come back
        /// as an empty string instead of NULL.
        /// </summary>
        private String GetColName(String infoType)
        {
            StringBuilder strBuilder = new StringBuilder();

            strBuilder.Append(",mi.model_type as model_type,ifnull(manufacturer,'') as manufacturer");
            strBuilder.Append(",ifnull(serial_number,'') as serial_number,ifnull(function,'') as function,ifnull(print_status,'') as print_status,ifnull(total_counter,'') as total_counter");
            strBuilder.Append(",ifnull(print_error_msg,'') as print_error_msg");

            if (infoType.Equals("status"))
            {
                strBuilder.Append(",ifnull(copy_status,'') as copy_status,ifnull(scan_status,'') as scan_status,ifnull(fax_status,'') as fax_status");
                strBuilder.Append(",ifnull(copy_error_msg,'') as copy_error_msg,ifnull(scan_error_msg,'') as scan_error_msg,ifnull(fax_error_msg,'') as fax_error_msg");
            }
            else if (infoType.Equals("toner"))
            {
                strBuilder.Append(",ifnull(toner_black,'') as toner_black,ifnull(toner_cyan,'') as toner_cyan,ifnull(toner_magenta,'') as toner_magenta,ifnull(toner_yellow,'') as toner_yellow");
            }
            else if (infoType.Equals("counter"))
            {
                strBuilder.Append(",ifnull(copy_total_counter,'') as copy_total_counter,ifnull(copy_black_counter,'') as copy_black_counter,ifnull(copy_full_color_counter,'') as copy_full_color_counter,ifnull(copy_single_color_counter,'') as copy_single_color_counter,ifnull(copy_twin_color_counter,'') as copy_twin_color_counter");
                strBuilder.Append(",ifnull(print_total_counter,'') as print_total_counter,ifnull(print_black_counter,'') as print_black_counter,ifnull(print_full_color_counter,'') as print_full_color_counter,ifnull(print_single_color_counter,'') as print_single_color_counter,ifnull(print_twin_color_counter,'') as print_twin_color_counter");
                strBuilder.Append(",ifnull(fax_total_counter,'') as fax_total_counter,ifnull(fax_black_counter,'') as fax_black_counter,ifnull(fax_single_color_counter,'') as fax_single_color_counter,ifnull(scan_total_counter,'') as scan_total_counter,ifnull(fax_send_total_counter,'') as fax_send_total_counter");
                strBuilder.Append(",ifnull(large_copy_black_counter,'') as large_copy_black_counter,ifnull(large_copy_color_counter,'') as large_copy_color_counter,ifnull(large_print_black_counter,'') as large_print_black_counter,ifnull(large_print_color_counter,'') as large_print_color_counter,ifnull(large_scan_counter,'') as large_scan_counter");
                strBuilder.Append(",ifnull(duplex_counter,'') as duplex_counter,ifnull(duplex_large_counter,'') as duplex_large_counter");
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// Looks up the OID set for one device and returns it boxed as ValueType, so callers must
        /// unbox it to Structuctures.OidStruct. Fields outside the requested infoType group stay
        /// null. If no row matches at all, every string field stays null.
        /// </summary>
        public ValueType GetOidList(String infoType, String sysName)
        {
            Structuctures.OidStruct oidInfo = new Structuctures.OidStruct();
            using (SQLiteConnection conn = new SQLiteConnection(connStr))
            {
                conn.Open();

                StringBuilder strQuery = new StringBuilder();
                // A model matches when its model_name occurs inside sysName. For example, a
                // model_name of X100 matches a sysName of ABC X100 PCL. SQLite's INSTR is
                // case-sensitive.
                strQuery.Append("SELECT count(*) FROM model_info WHERE INSTR(@sysName,model_name) > 0");

                SQLiteCommand command = new SQLiteCommand(strQuery.ToString(), conn);
                command.Parameters.AddWithValue("@sysName", sysName);
                int iCount = 0;
                iCount = Convert.ToInt32(command.ExecuteScalar());

                // Saves the reported name before sysName may be replaced below. The second query
                // shows this name in place of any display_name equal to Unknown Device.
                String displayName = sysName;
                strQuery.Clear();
                strQuery.Append("SELECT case when display_name='Unknown Device' then @displayName else display_name end as model_name");
                strQuery.Append(GetColName(infoType));
                // Joins model_info to oid_map on model_type. When several models match, ORDER BY
                // model_id desc LIMIT 1 keeps only the one with the highest model_id, so the read
                // loop runs at most once.
                strQuery.Append(" FROM model_info mi, oid_map om WHERE mi.model_type = om.model_type and INSTR(@sysName,mi.model_name) > 0 ORDER BY mi.model_id desc LIMIT 1");
                // With no match, the second query searches with the text Model_Default. It then
                // matches rows whose model_name occurs inside that text, while displayName still
                // holds the reported name.
                if (iCount == 0)
                {
                    sysName = "Model_Default";
                }

                command = new SQLiteCommand(strQuery.ToString(), conn);
                command.Parameters.AddWithValue("@displayName", displayName);
                command.Parameters.AddWithValue("@sysName", sysName);
                SQLiteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    oidInfo.modelName = reader["model_name"].ToString();
                    oidInfo.modelType = reader["model_type"].ToString();
                    // Upper-cased here, so the manufacturer comes back in upper case whatever the
                    // table holds.
                    oidInfo.manufacturer = reader["manufacturer"].ToString().ToUpper();
                    oidInfo.serialNumberOid = reader["serial_number"].ToString();
                    oidInfo.functionOid = reader["function"].ToString();
                    oidInfo.printStatusOid = reader["print_status"].ToString();
                    oidInfo.totalCounterOid = reader["total_counter"].ToString();
                    oidInfo.printAlertMsgOid = reader["print_error_msg"].ToString();

                    // These branches must select the same groups as GetColName, because reading a
                    // column the query did not select fails. A new group has to be added in both
                    // places.
                    if (infoType.Equals("counter"))
                    {
                        oidInfo.copyTotalCounterOid = reader["copy_total_counter"].ToString();
                        oidInfo.copyBlackCounterOid = reader["copy_black_counter"].ToString();
                        oidInfo.copyFullColorCounterOid = reader["copy_full_color_counter"].ToString();
                        oidInfo.copySingleColorCounterOid = reader["copy_single_color_counter"].ToString();
                        oidInfo.copyTwinColorCounterOid = reader["copy_twin_color_counter"].ToString();
                        oidInfo.printTotalCounterOid = reader["print_total_counter"].ToString();
                        oidInfo.printBlackCounterOid = reader["print_black_counter"].ToString();
                        oidInfo.printFullColorCounterOid = reader["print_full_color_counter"].ToString();
                        oidInfo.printSingleColorCounterOid = reader["print_single_color_counter"].ToString();
                        oidInfo.printTwinColorCounterOid = reader["print_twin_color_counter"].ToString();
                        oidInfo.faxTotalCounterOid = reader["fax_total_counter"].ToString();
                        oidInfo.faxBlackCounterOid = reader["fax_black_counter"].ToString();
                        oidInfo.faxSingleColorCounterOid = reader["fax_single_color_counter"].ToString();
                        oidInfo.scanTotalCounterOid = reader["scan_total_counter"].ToString();
                        oidInfo.faxSendTotalCounterOid = reader["fax_send_total_counter"].ToString();
                        oidInfo.largeCopyBlackCounterOid = reader["large_copy_black_counter"].ToString();
                        oidInfo.largeCopyColorCounterOid = reader["large_copy_color_counter"].ToString();
                        oidInfo.largePrintBlackCounterOid = reader["large_print_black_counter"].ToString();
                        oidInfo.largePrintColorCounterOid = reader["large_print_color_counter"].ToString();
                        oidInfo.largeScanCounterOid = reader["large_scan_counter"].ToString();
                        oidInfo.duplexCounterOid = reader["duplex_counter"].ToString();                        
                        oidInfo.duplexLargeCounterOid = reader["duplex_large_counter"].ToString();
                    }
                    else if (infoType.Equals("toner"))
                    {
                        oidInfo.tonerBlackOid = reader["toner_black"].ToString();
                        oidInfo.tonerCyanOid = reader["toner_cyan"].ToString();
                        oidInfo.tonerMagentaOid = reader["toner_magenta"].ToString();
                        oidInfo.tonerYellowOid = reader["toner_yellow"].ToString();
                    }
                    else if (infoType.Equals("status"))
                    {
                        oidInfo.copyStatusOid = reader["copy_status"].ToString();
                        oidInfo.scanStatusOid = reader["scan_status"].ToString();
                        oidInfo.faxStatusOid = reader["fax_status"].ToString();
                        oidInfo.copyAlertMsgOid = reader["copy_error_msg"].ToString();
                        oidInfo.scanAlertMsgOid = reader["scan_error_msg"].ToString();
                        oidInfo.faxAlertMsgOid = reader["fax_error_msg"].ToString();
                    }
                }

                reader.Close();
                conn.Close();
            }

            return oidInfo;
        }
    }
}
