/*
 * Models candle pattern highlights for the view: a PatternGroup holds a bullish flag and a
 * collection of PatternHighlight items, and each highlight owns the chart Line shapes it marks.
 * The hover commands change those lines' opacity and stroke thickness directly, switching them
 * between an emphasized look and a dimmed look.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Collections.Generic;
using ModelView.Commands;


namespace MarketView
{
    sealed class PatternGroup : ObservableViewModel
    {
        private ObservableCollection<PatternHighlight> _Patterns = new ObservableCollection<PatternHighlight>();
        private bool _Bullish;

        public PatternGroup()
        {
        }

        public ObservableCollection<PatternHighlight> Patterns { get { return _Patterns; } set { _Patterns = value; } }

        public bool Bullish { get { return _Bullish; } set { _Bullish = value; } }
    }

    sealed class PatternHighlight : ObservableViewModel
    {

        private string _Label;
        private ICommand _MouseEnter;
        private ICommand _MouseLeave;

        private List<Line> _Lines = new List<Line>();

        public PatternHighlight()
        {
        }

        public string Label { get { return _Label; } set { _Label = value; } }

        public List<Line> Lines { get { return _Lines; } set { _Lines = value; } }

        public ICommand MouseEnter
        {
            get
            {
                // Created on first access and cached, so every read returns the same command;
                // Lines is read each time the command runs, so lines added later are included.
                return _MouseEnter ?? (_MouseEnter = new DelegateCommand((a) => Lines.ForEach((e) =>
                    {
                        e.Opacity = 1;
                        e.StrokeThickness = 2;
                    })));
            }
        }

        public ICommand MouseLeave
        {
            get
            {
                return _MouseLeave ?? (_MouseLeave = new DelegateCommand((a) => Lines.ForEach((e) =>
                {
                    // Dimmed look is 0.3 opacity and a 1-unit stroke, against 1 and 2 on mouse
                    // enter.
                    e.Opacity = 0.3f;
                    e.StrokeThickness = 1;
                })));
            }
        }


    }
}
