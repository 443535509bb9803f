namespace GardaNor;

public partial class Polowania : ContentPage
{
}
