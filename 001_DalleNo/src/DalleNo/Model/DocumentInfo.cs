using System;
using static DalleNo.Model.InfoEnum;

namespace DalleNo.Model
{
    /// <summary>
    /// Outside this assembly, ScanColorType can be read but not set, and SaveColorType can be set
    /// but not read, because of the internal accessors.
    /// </summary>
    public class DocumentInfo
    {
        /// <summary>
        /// Zero is the "no page range" marker for both ends, so a new instance asks for the whole
        /// document. StartPage=3 with EndPage=0 asks for page 3 through the last page.
        /// </summary>
        public DocumentInfo()
        {
            StartPage = 0;  // 要求ページ指定なし
            EndPage = 0;    // 最終ページまで
        }
            
      /// <summary>
        /// ジョブ番号
        /// ※ タンデムプリントより文書蓄積されたジョブのみ
        /// </summary>
        public int UserJobNumber { get; set; }

        /// <summary>
        /// ユーザーID
        /// </summary>
        public string userName { get; set; }

        /// <summary>
        /// 文書の印刷モード
        /// </summary>
        public byte Mode { get; set; }

        /// <summary>
        /// 文書名
        /// </summary>
        public string DocumentName { get; set; }

        /// <summary>
        /// 印字ページ数
        /// </summary>
        public int PrintPages { get; set; }

        /// <summary>
        /// 印刷部数
        /// </summary>
        public int Copies { get; set; }

        /// <summary>
        /// 文書蓄積日時情報
        /// </summary>
        public string CreateDocuDate { get; set; }

        /// <summary>
        /// 書込みX座標解像度
        /// </summary>
        public Resolutions XResolution { get; set; }

        /// <summary>
        /// 書込みY座標解像度
        ///</summary>
        public Resolutions YResolution { get; set; }

        /// <summary>
        /// スキャン時のモード
        /// </summary>
        public ScanColorTypes ScanColorType { get;internal set; }

        /// <summary>
        /// 保存時のモード
        ///
        /// ※ARC/MBF形式のみ </summary>
        public SaveColorTypes SaveColorType { internal get; set; }

        /// <summary>
        /// 画素ビット数
        /// ※２５６，６５５３６，１６Ｍカラーモード時「８」
        /// 　それ以外は空白
        ///</summary>
        public int BitsPerPixel { get; set; }

        /// <summary>
        /// 用紙サイズコード
        /// </summary>
        public String PaperSizeCode { get; set; }

        /// <summary>
        /// 保存フォーマット
        ///
        /// ※ARC/MBF形式のみ</summary>
        public FileFormat SaveFormat { get; set; }

        /// <summary>
        /// 文書蓄積・プリント文書蓄積番号
        /// </summary>
        public int DocumentNumber { get; set; }

        /// <summary>
        /// 要求ページ（開始ページ）
        /// 0=要求ページ指定なし
        /// </summary>
        public int StartPage { get; set; }

        /// <summary>
        /// 要求ページ（最終ページ）
        /// 0=要求最終ページ指定なし
        /// </summary>
        public int EndPage { get; set; }
    }
}
