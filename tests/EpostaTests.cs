using System.Windows.Forms;
using Xunit;

namespace GalriRo.Tests
{
    public class EpostaTests
    {
        [Fact]
        public void AddressWithoutAtAndEmptySenderAreMarkedAndNothingIsSent()
        {
            Ui.Run(() =>
            {
                FrmVeriTabanı main = Ui.MainForm();
                FrmEposta eposta = Ui.Field<FrmEposta>(main, "Form_Eposta");
                eposta.Show();
                Ui.Field<TextBox>(eposta, "txtEposta").Text = "alici.example.com";
                Ui.Field<TextBox>(eposta, "txtGonderen").Text = "";
                Ui.Click(eposta, "btnGonder");

                Assert.Equal("!!!", Ui.Field<Label>(eposta, "lblEpostaUyari").Text);
                Assert.Equal("!!!", Ui.Field<Label>(eposta, "lblGonderenUyari").Text);
                Assert.False(eposta.adreskontrol);
                Assert.Empty(Ui.Messages);
                Assert.False(Ui.Field<System.ComponentModel.BackgroundWorker>(eposta, "backgroundWorker1").IsBusy);
            });
        }
    }
}
