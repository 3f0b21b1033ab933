    /*
     * Defines a routed UI command that carries a grid field and a comparison condition alongside
     * its display text, so a command handler can read both from the command it receives. Both
     * values are set once by the constructor and cannot be changed from outside afterwards.
     */
    using System.Windows.Input;
    using Infragistics.Windows.DataPresenter;
    using Infragistics.Windows.Controls;

    namespace MarketView
    {

        /// <summary>
        /// This class implements a command that carries a field and a comparison condition
        /// </summary>
        internal sealed class FilterConditionCommand : RoutedUICommand
        {
            #region Constructors

            public FilterConditionCommand( string text, Field field, ComparisonCondition condition )
            {
                Condition = condition;
                Field = field;

                // Text is the caption inherited from RoutedUICommand, so menus and buttons bound
                // to this command show it.
                Text = text;
            }

            #endregion

            #region Properties
            public ComparisonCondition Condition
            {
                get;
                private set;
            }
            public Field Field
            {
                get;
                private set;
            }
            #endregion
        }
    }
