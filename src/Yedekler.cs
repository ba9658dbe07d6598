namespace GalriRo
{
    /// <summary>
    /// One backup file in the RESTORE grid; the other cells are written from its header.
    /// </summary>
    public class Yedekler
    {
        public string clsBackUpDosyaAdi { get; set; }
        public string clsBackUpDosyaPath { get; set; }
    }
}
