using static DalleNo.Model.InfoEnum;

namespace DalleNo.Model
{
    /// <summary>
    /// Box作成 パラメータクラス
    /// </summary>
    public class CreateBoxInfo
    {
        /// <summary>
        /// ユーザ識別文字列
        /// </summary>
        public string extUserId { get; set; }

        /// <summary>
        /// BOX名
        /// 未指定(NULL)の場合は、BOX番号をBOX名とする
        /// (制限) 入力可能文字種は、半角、全角、平仮名、片仮名
        /// </summary>
        public string boxName { get; set; }

        /// <summary>
        /// BOXパスワード
        /// BOXの保守要求時、データ消去要求、SSL通信で必要となる、BOX操作の認証情報
        /// "":(BLANK) 許可されていない、機種依存文字はNG
        /// </summary>
        public string boxPassword { get; set; }

        /// <summary>
        /// BOXタイプ
        /// 1:蓄積ボックス 2:私書箱(読み取り専用) 3:中継ボックス
        /// </summary>
        public BoxTypes boxType { get; set; }

        /// <summary>
        /// 検索文字列グループ
        /// </summary>
        public SearchStringGroups SearchStringGroup { get; set; }

        /// <summary>
        /// 文書削除オプション
        /// </summary>
        public BoxDeleteOptions boxDeletOption { get; set; }

        /// <summary>
        /// 文書自動消去日時 yyyyMMddHHmmss 形式
        /// </summary>
        public BoxFixedDate boxFixedDate { get; set; }

        /// <summary>
        /// 文書消去時間（分）
        /// 文書自動消去に10分後を指定する場合、＝10 とする
        /// パラメータ以外は非効
        /// </summary>
        public int specificationMinutes { get; set; }
    }
}
