/*
 * Shows a share popup that tracks how many times the user has shared the app and how many of five
 * shares remain. Init sets the label from the shared Classes.Configurar.Compartilhamento counter.
 * Sharing opens a WhatsApp link, raises that counter, saves it through the repository and closes
 * the popup two seconds later.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Animations.Base;
using Rg.Plugins.Popup.Enums;
using System;
using System.Threading;
using TvPlay001.Controles;
using TvPlay001.Repositorio;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;

namespace TvPlay001.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompartilharPage
    {
        public CompartilharPage()
        {
            InitializeComponent();
            Init();
        }
        public void Init()
        {
            try
            {
                // Five or more counts as complete, so the label switches to a thank-you message
                // with its own color and size.
                if (Classes.Configurar.Compartilhamento.Quantidade >= 5)
                {
                    this.qtd.Text = "Obrigado por compartilhar!";
                    this.qtd.TextColor = Color.FromHex("#392969");
                    this.qtd.FontSize = 18;
                    return;
                }
                // At four only one share remains, so the singular wording is used; otherwise, for
                // example, 2 gives "Faltam 3 compartilhamentos".
                if (Classes.Configurar.Compartilhamento.Quantidade == 4)
                {
                    this.qtd.Text = "Falta apenas " + (5 - Classes.Configurar.Compartilhamento.Quantidade).ToString() + " compartilhamento";
                    return;
                }
                this.qtd.Text = "Faltam " + (5 - Classes.Configurar.Compartilhamento.Quantidade).ToString() + " compartilhamentos";
            }
            catch
            {

            }
        }

        //metodo pra chamar o share
        private async void OnShare(object sender, EventArgs e)
        {
            try
            {
                Device.OpenUri(new Uri("https://api.whatsapp.com/send?text=Quer%20assistiv%20TV%20no%20Celular%20Grátis%0A%0ABaixe%20o%20app%20*TvPlay*%20gratuitamente%20e%20aproveite%0A%0A"+Classes.Configurar.Versao.URL));
                using (Repositorio.Compartilhamento repositorio = new Repositorio.Compartilhamento())
                {
                    // The in-memory counter is raised before Update, so the saved record matches
                    // what Init will show next time.
                    Classes.Configurar.Compartilhamento.Quantidade++;
                    repositorio.Update(Classes.Configurar.Compartilhamento);
                }
                // The two-second wait runs on a new thread so the handler returns at once; the
                // popup is then removed from the popup stack.
                new Thread(async () =>
                {
                    Thread.Sleep(2000);
                    await PopupNavigation.Instance.PopAsync();
                }).Start();
            }
            catch
            {
                // If opening the link or saving throws, the platform share service gets the title,
                // a message and the store URL instead.
                DependencyService.Get<ITeste>().ShareLink(Classes.Configurar.Titulo, "Quer assistir tv no celular grátis? Baixe o Tvplay gratuitamente e aproveite.", Classes.Configurar.Versao.URL);
            }
        }

        private async void OnClose(object sender, EventArgs e)
        {
            // Closes this popup without changing the counter.
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
