/*
 * Holds one ribbon action as ActionVM builds it: its label, images, command, optional split
 * command and options, and its data context. Visibility and split options are held as Lazy values,
 * so each delegate runs once on first read and its result is cached. Visible and PrintTemplates
 * read through these values, and setting either one replaces the Lazy with one that returns the
 * new value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Grassland.Applications
{
    public class TabAction
    {
        public TabAction()
        {
            // Gives Show a default of true, and an object initializer that sets Show afterwards
            // replaces it.
            Visible = true;
        }

        public Lazy<List<Object>> Options { get; set; }

        public Lazy<Boolean> Show { get; set; }

        public string Name { get; set; }

        public ICommand Command { get; set; }

        private bool visible;

        public Boolean Visible
        {
            get { return Show.Value; }
            set
            {
                visible = value;
                Show = new Lazy<bool>(() =>visible);
            }
        }


        public Object LargeImage { get; set; }

        public string SmallImage { get; set; }

        public bool Split { get; set; }

        private List<object> printTemplates;

        public List<object> PrintTemplates
        {
            get { return Options.Value; }
            set
            {
                printTemplates = value;
                Options = new Lazy<List<object>>(()=>printTemplates);
            }
        }

        public ICommand SplitCommand { get; set; }

        public object DataContext { get; set; }
    }
}
