using static DalleNo.Model.InfoEnum;

namespace DalleNo.Model
{
    /// <summary>
    /// The box number stays a string so that its leading zeros survive. Box 42 is sent as
    /// "000000042", not 42. These properties are plain values, so the 9-digit form, the 999-minute
    /// cap and the mode each deletion field depends on must be met by whoever fills them.
    /// </summary>
    public class ModifyBoxInfo
    {
        /// <summary>
        /// 9桁形式で指定したBOX番号
        /// 000000001～999999999
        /// </summary>
        public string boxNumber9Len { get; set; }

        /// <summary>
        /// 現在BOXパスワード
        /// BOXのパスワードを指定する
        /// 「＊（Ａｓｔｅｒｉｓｋ）」は全ＢＯＸ共通パスワード指定を行います
        /// </summary>
        public string currentBoxPassword { get; set; }

        /// <summary>
        /// 新規BOXパスワード
        /// </summary>
        public string newBoxPassword { get; set; }

        /// <summary>
        /// 変更BOX名
        /// </summary>
        public string changeBoxName { get; set; }

        /// <summary>
        /// BOXタイプ
        /// 1:蓄積ボックス
        /// 2:私書箱(読み取り専用)
        /// 3:中継ボックス
        /// </summary>
        public BoxTypes changeBoxType { get; set; }

        /// <summary>
        /// BOX検索文字列グループ
        /// </summary>
        public SearchStringGroups changeSearchStringGroup { get; set; }

        /// <summary>
        /// 文書削除オプション
        /// </summary>
        public BoxDeleteOptions changeBoxDeletOption { get; set; }

        /// <summary>
        /// 文書自動消去日時
        /// 日時指定時削除（月/日指定）モードでのみ有効
        /// yyyyMMddHHmmss形式、12時間後の日時を指定
        /// </summary>
        public BoxFixedDate changeBoxFixedDate { get; set; }

        /// <summary>
        /// 文書消去時間（分）
        /// 文書期日消去（最終アクセスから一定時間後）モードで有効 999分以内
        /// </summary>
        public int changeSpecificationMinutes { get; set; }
    }
}
