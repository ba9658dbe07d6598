using System;

namespace GalriRo
{
    /// <summary>
    /// One detached database file in the ATTACH grid; the columns bind these properties by
    /// DataPropertyName. Mesaj and ClsStrLogPath are written into the cells, so they stay unbound.
    /// </summary>
    public class FileSet
    {
        public string clsStrDosyaAdi { get; set; }
        public string clsStrrDosyaPath { get; set; }
        public string clsStrrFullPath { get; set; }
        public string clsIntDosyaBoyut { get; set; }
        public DateTime ClsDtSonKayitZamani { get; set; }
        public string ClsStrUzantisizDosyaAdi { get; set; }
        public string ClsStrDbName { get; set; }
        public string ClsStrDbType { get; set; }
    }
}
