/*
 * Sets the database file path to TvPlay001.db under the given documents folder, then makes sure a
 * Versao, a VersaoCompleta and a Compartilhamento record exist, inserting a default one where the
 * repository finds none. It then shows ItemsPage inside a NavigationPage. When the app starts, it
 * asks the ITeste dependency service for a package, passing Configurar.Titulo and null.
 */
using System.IO;
using TvPlay001.Classes;
using TvPlay001.Controles;
using TvPlay001.Views;
using Xamarin.Forms;

namespace TvPlay001
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class App : Application
    {
        public App(string documentsPath)
        {
            Configurar.LocalLiteDBPath = Path.Combine(documentsPath, "TvPlay001.db");

            // The single stored records that the pages read and update.
            using (var repositorio = new Repositorio.Versao())
                if (repositorio.Count() == 0)
                    repositorio.Insert(new Models.Versao());

            using (var repositorio = new Repositorio.VersaoCompleta())
                if (repositorio.First() == null)
                {
                    repositorio.Insert(new Models.VersaoCompleta());
                    repositorio.First();
                }

            using (var repositorio = new Repositorio.Compartilhamento())
                if (repositorio.FindOne() == null)
                    repositorio.Insert(new Models.Compartilhamento());

            MainPage = new NavigationPage(new ItemsPage());
        }

        protected override async void OnStart()
        {
            await DependencyService.Get<ITeste>().GetPackage(Configurar.Titulo, null);
        }
    }
}
