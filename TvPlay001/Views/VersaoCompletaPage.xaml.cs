/*
 * Shows a page about the full version of the app and records the size the page is given. It can
 * open the download site, share an invite through a WhatsApp link, and start an email or WhatsApp
 * contact. The download and WhatsApp-contact actions show an "unavailable" alert when their
 * address in Configurar.Versao is null or empty.
 */
using System;
using TvPlay001.Classes;
using TvPlay001.Controles;
using TvPlay001.ViewModels;
using TvPlay001.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TvPlay001.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VersaoCompletaPage : ContentPage
    {
        public double Largura { get; set; }
        public double Altura { get; set; }

        /// <summary>
        /// Largura and Altura are updated on every layout pass, so they hold the most recent size
        /// given to the page.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            Largura = width;
            Altura = height;
        }
        public VersaoCompletaPage()
        {
            InitializeComponent();
            Title = Configurar.Titulo;
        }

        private async void OnBaixarApk(object sender, EventArgs e)
        {
            // Opening the Uri is skipped when no site address is set, so an empty string is never
            // passed to the Uri constructor.
            if (String.IsNullOrEmpty(Configurar.Versao.URLSite))
            {
                await DisplayAlert(Configurar.Titulo, "Indisponível no momento", "OK");
                return;
            }
            Device.OpenUri(new Uri(Configurar.Versao.URLSite));
        }

        private async void OnCodigoValidar(object sender, EventArgs e)
        {
        }

        private void OnCompartilhar(object sender, EventArgs e)
        {
            // The message text is already percent-encoded. Placeholder {0} receives the title
            // wrapped in asterisks and {1} the app URL, both inserted as they are.
            Device.OpenUri(new Uri(String.Format("https://api.whatsapp.com/send?text=" +
               "Quer%20assistiv%20TV%20no%20Celular%20Grátis%0A%0A" +
               "Baixe%20o%20app%20*{0}*%20gratuitamente%20e%20aproveite%0A%0A{1}",
               Configurar.Titulo, Configurar.Versao.URL)));
        }

        /// <summary>
        /// The email is sent through the ITeste dependency service, with the title and a fixed
        /// prefix for the body.
        /// </summary>
        private void OnContatoEmail(object sender, EventArgs e) => DependencyService.Get<ITeste>().ShareEmail(Configurar.Titulo, "Dúvidas e sugestões: ");

        private async void OnContatoWhatsApp(object sender, EventArgs e)
        {
            // Opening the contact is skipped when no contact address is set.
            if (String.IsNullOrEmpty(Configurar.Versao.Contato))
            {
                await DisplayAlert(Configurar.Titulo, "Indisponível no momento", "OK");
                return;
            }
            Device.OpenUri(new Uri(Configurar.Versao.Contato));
        }
    }
}
