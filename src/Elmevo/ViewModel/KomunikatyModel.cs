/*
 * Models a message row with up to three links. Each link has a visibility flag and a command that
 * opens it modally in a BrowserPage built from its description and address.
 */
namespace Elmevo.ViewModel
{
    public class KomunikatyModel
    {
        public string No { get; set; }
        public string Content { get; set; }
        public string Author { get; set; }
        public Color Color { get; set; }
        public string Link1 { get; set; }
        public string Link1Desc { get; set; }
        public string Link2 { get; set; }
        public string Link2Desc { get; set; }
        public string Link3 { get; set; }
        public string Link3Desc { get; set; }
        /// <summary>
        /// Compares only against string.Empty, so a null description yields true; only an empty
        /// string hides the link.
        /// </summary>
        public bool IsFirstLinkVisible => Link1Desc != string.Empty;
        public bool IsSecondLinkVisible => Link2Desc != string.Empty;
        public bool IsThirdLinkVisible => Link3Desc != string.Empty;

        /// <summary>
        /// A fresh Command is created on each read, and the modal page is pushed on MainPage rather
        /// than on any nested navigation.
        /// </summary>
        public Command OpenLink => new(async () =>
        {
            await Application.Current!.MainPage!.Navigation.PushModalAsync(new GardaNor.Views.BrowserPage(Link1Desc, Link1));
        });

        public Command OpenLink2 => new(async () =>
        {
            await Application.Current!.MainPage!.Navigation.PushModalAsync(new GardaNor.Views.BrowserPage(Link2Desc, Link2));
        });

        public Command OpenLink3 => new(async () =>
        {
            await Application.Current!.MainPage!.Navigation.PushModalAsync(new GardaNor.Views.BrowserPage(Link3Desc, Link3));
        });
    }
}
