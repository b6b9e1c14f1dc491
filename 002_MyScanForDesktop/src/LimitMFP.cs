/*
 * Keeps the approved device models in one shared static list, which LoadApprovedModel fills from
 * the approved_model table of the program's SQLite database. The method logs any exception and
 * reports it as false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace MyScanForDesktop
{
    /// <summary>
    /// 사용이 승인된 복합기 모델 목록.
    /// </summary>
    public static class LimitMFP
    {
        public static List<MFPInfoModel> ApprovedModels { get; } = new List<MFPInfoModel>();

        /// <summary>
        /// 프로그램 DB에서 승인된 모델 목록을 읽는다. 실패하면 false.
        /// </summary>
        public static bool LoadApprovedModel()
        {
            try
            {
                // The list is cleared before the query runs, so a failed load leaves it empty or
                // only partly filled, never still holding the earlier models.
                ApprovedModels.Clear();
                using (SQLiteConnection connection = new SQLiteConnection(func.ConnectionString))
                {
                    connection.Open();
                    using (SQLiteDataReader reader = new SQLiteCommand("SELECT model_name, manufacturer, image_path FROM approved_model", connection).ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Each column goes through ToString, so a database NULL becomes an
                            // empty string rather than null.
                            ApprovedModels.Add(new MFPInfoModel
                            {
                                ModelName = reader["model_name"].ToString(),
                                Manufacturer = reader["manufacturer"].ToString(),
                                ImagePath = reader["image_path"].ToString()
                            });
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                NLog.handler.nlogger.Debug("승인 모델 로드 실패: " + ex.Message);
                return false;
            }
        }
    }
}
