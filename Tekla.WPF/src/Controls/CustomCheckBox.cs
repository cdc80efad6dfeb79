/*
 * A CheckBox that runs one command when a click leaves it checked and another when a click leaves
 * it unchecked, each with its own bindable parameter. The commands fire only from clicks, through
 * OnClick, so setting IsChecked from code or a binding runs neither.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Tekla.WPF.Controls
{
    [Category( "Controls" )]
    [Description( "Custom check box with commands for checked and unchecked states." )]
    public class CustomCheckBox : CheckBox
    {
        /// <summary>
        /// Registered without a default value, so both commands and both parameters start null and
        /// nothing runs until they are set.
        /// </summary>
        public static readonly DependencyProperty CheckedCommandProperty = DependencyProperty.Register( "CheckedCommand", typeof( ICommand ), typeof( CustomCheckBox ), new UIPropertyMetadata() );

        public static readonly DependencyProperty CheckedCommandParameterProperty = DependencyProperty.Register( "CheckedCommandParameter", typeof( object ), typeof( CustomCheckBox ), new UIPropertyMetadata() );

        public static readonly DependencyProperty UncheckedCommandProperty = DependencyProperty.Register( "UncheckedCommand", typeof( ICommand ), typeof( CustomCheckBox ), new UIPropertyMetadata() );

        public static readonly DependencyProperty UncheckedCommandParameterProperty = DependencyProperty.Register( "UncheckedCommandParameter", typeof( object ), typeof( CustomCheckBox ), new UIPropertyMetadata() );

        public ICommand CheckedCommand
        {
            get
            {
                return ( ICommand )GetValue( CheckedCommandProperty );
            }
            set
            {
                SetValue( CheckedCommandProperty, value );
            }
        }

        public object CheckedCommandParameter
        {
            get
            {
                return GetValue( CheckedCommandParameterProperty );
            }
            set
            {
                SetValue( CheckedCommandParameterProperty, value );
            }
        }

        public ICommand UncheckedCommand
        {
            get
            {
                return ( ICommand )GetValue( UncheckedCommandProperty );
            }
            set
            {
                SetValue( UncheckedCommandProperty, value );
            }
        }

        public object UncheckedCommandParameter
        {
            get
            {
                return GetValue( UncheckedCommandParameterProperty );
            }
            set
            {
                SetValue( UncheckedCommandParameterProperty, value );
            }
        }

        protected override void OnClick()
        {
            // base.OnClick runs first, so IsChecked already holds the new state: a click that
            // takes the box from unchecked to checked runs CheckedCommand.
            base.OnClick();

            // Null is the indeterminate state of a three-state box; a click that lands there runs
            // neither command.
            if ( IsChecked == null )
            {
                return;
            }

            if ( IsChecked.Value == true )
            {
                // The same parameter goes to CanExecute and Execute; if the command is null or
                // CanExecute returns false, the call is skipped silently.
                if ( CheckedCommand != null && CheckedCommand.CanExecute( CheckedCommandParameter ) )
                {
                    CheckedCommand.Execute( CheckedCommandParameter );
                }
            }
            else
            {
                if ( UncheckedCommand != null && UncheckedCommand.CanExecute( UncheckedCommandParameter ) )
                {
                    UncheckedCommand.Execute( UncheckedCommandParameter );
                }
            }
        }
    }
}
