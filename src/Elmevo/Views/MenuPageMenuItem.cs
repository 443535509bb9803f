/*
 * Holds one menu entry: its id, title, image and the page type it opens, which defaults to
 * MenuPageDetail.
 */
using System;

using GardaNor.Views;
namespace Elmevo.Views
{
    public class MenuPageMenuItem
    {
        public MenuPageMenuItem()
        {
            TargetType = typeof(MenuPageDetail);
        }
        public int Id { get; set; }
        public string Title { get; set; }
        public ImageSource Image { get; set; }

        public Type TargetType { get; set; }
    }
}
