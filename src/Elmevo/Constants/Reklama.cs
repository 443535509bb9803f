/*
 * Plain data holders: a root object wrapping one Reklama, which carries six numbered slots, 0 to
 * 5, each an image URL paired with a link to open.
 */
namespace Elmevo.Constants;

public class ReklamaRoot
{
    public Reklama Reklamy { get; set; }
}
public class Reklama
{
    /// <summary>
    /// Slots pair by suffix: UrlImage0 goes with OpenLink0, and so on up to 5.
    /// </summary>
    public string UrlImage0 { get; set; }
    public string OpenLink0 { get; set; }
    public string UrlImage1 { get; set; }
    public string OpenLink1 { get; set; }
    public string UrlImage2 { get; set; }
    public string OpenLink2 { get; set; }
    public string UrlImage3 { get; set; }
    public string OpenLink3 { get; set; }
    public string UrlImage4 { get; set; }
    public string OpenLink4 { get; set; }
    public string UrlImage5 { get; set; }
    public string OpenLink5 { get; set; }

}
