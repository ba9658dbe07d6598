-- Stand-in for the cloud server's database: the record that CloudKayitYap writes through
-- PROC_SERVIS_KAYDET. Run by the SQL Server stand-in's --init.
CREATE DATABASE BULUT
GO
USE BULUT
CREATE TABLE SERVIS_KAYIT (LisansNo nvarchar(30), FirmaUnvani nvarchar(100), KayitTarihi datetime, SqlKullaniciAdi nvarchar(30),
    SqlPassword nvarchar(30), KayitKullanici nvarchar(30), BilgisayarAdi nvarchar(50), BilgisayarKullaniciAdi nvarchar(50))
GO
USE BULUT
GO
CREATE PROCEDURE PROC_SERVIS_KAYDET @LisansNo nvarchar(30), @FirmaUnvani nvarchar(100), @KayitTarihi datetime, @SqlKullaniciAdi nvarchar(30),
    @SqlPassword nvarchar(30), @KayitKullanici nvarchar(30), @BilgisayarAdi nvarchar(50), @BilgisayarKullaniciAdi nvarchar(50)
AS
INSERT INTO SERVIS_KAYIT VALUES (@LisansNo, @FirmaUnvani, @KayitTarihi, @SqlKullaniciAdi, @SqlPassword, @KayitKullanici, @BilgisayarAdi, @BilgisayarKullaniciAdi)
