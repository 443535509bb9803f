/*
 * Holds one shared, lazily created list of popup menu entry texts, filled in a fixed order when
 * the instance is first requested through Instance.
 */
using System.Collections;
using System.Collections.Generic;

namespace Elmevo.ViewModel
{
    public class ViewModelPopupLogin
    {
        private static ViewModelPopupLogin _instance;
        public static ViewModelPopupLogin Instance
        {
            get
            {
                // The first read creates the instance; later reads return the same object.
                if (_instance == null)
                    _instance = new ViewModelPopupLogin();
                return _instance;
            }
        }
        private IList<string> _listItems = new List<string>();

        private ViewModelPopupLogin()
        {
            ListItems.Add("Jasna kompozycja");
            ListItems.Add("Ciemna kompozycja");
            // Single-space entries sit between groups of entries.
            ListItems.Add(" ");
            ListItems.Add("Zmień identyfikator");
            ListItems.Add("Odśwież obwody");
            ListItems.Add(" ");
            ListItems.Add("Tryb offline");
            ListItems.Add(" ");
            ListItems.Add("O programie...");
        }

        public IList<string> ListItems
        {
            get { return _listItems; }
            // Setting replaces the whole list reference rather than its contents.
            set { _listItems = value; }
        }
    }
}
