namespace GalriRo
{
    /// <summary>
    /// The jobs of backgroundWorker1; each name prints as its string in aryIslemler.
    /// </summary>
    public enum enmIslemler
    {
        SurekleBirak,
        Attach,
        Detach,
        Backup,
        Restore,
        Drop,
        SQL_BROWSE
    }
}
