using System;

namespace Obrotro.Console.CommonControls.Spacers
{
    /// <summary>
    /// Specifies the type of button spacer to use.
    /// </summary>
    public enum ButtonSpacerType { 
        /// <summary>
        /// A standard non-expanding button area.
        /// </summary>
        Standard,
        /// <summary>
        /// An expanding button area to give room for error messages etc when the Vista message box needs to be used.
        /// </summary>
        Expanding,
        /// <summary>
        /// A button area on a ToolBar. (Vista ONLY)
        /// </summary>
        ButtonBar,
        /// <summary>
        /// A separated area between tool buttons. (Vista ONLY)
        /// </summary>
        SeparateFunction };

    /// <summary>
    /// Types of row spacers you can use.
    /// </summary>
    public enum RowSpacerType { 
        /// <summary>
        /// For the first row header, as in a main level page header.
        /// </summary>
        Header1,
        /// <summary>
        /// Smaller than the first header row, for secondary headers.
        /// </summary>
        Header2,
        /// <summary>
        /// A header for a wizard page, to include images and title text.
        /// </summary>
        HeaderWizard,
        /// <summary>
        /// A standard text field row.
        /// </summary>
        TextField,
        /// <summary>
        /// A section header that is meant to be stacked and breaks between process steps.
        /// </summary>
        Section
    };

    /// <summary>
    /// Types of Column spacers you can use.
    /// </summary>
    public enum ColumnSpacerType { /// <summary>
                                   /// A standard container column. Putting a control in here will indent it the
                                   /// appropriate amount for a control that is part of a container section header.
                                   /// </summary>
        IndentStandard,         
        /// <summary>
        /// To be used after a RadioButton to set the indent of the first item after the
        /// RadioButton. This will align text in the radio button as well.
        /// </summary>
        IndentRadioButtonChild, 
        /// <summary>
        /// The indentation that is appropriate for all controls that are under a header1.
        /// </summary>
        IndentHeader1,          
        /// <summary>
        /// The indentation that is appropriate for all controls that are under a header2.
        /// </summary>
        IndentHeader2,         
        /// <summary>
        /// The indentation that is appropriate for all controls that are under a header3.
        /// </summary>
        IndentHeader3,          
        /// <summary>
        /// A standard button spacer.
        /// </summary>
        ButtonStandard,         
        /// <summary>
        /// A standard expanding button spacer. The button column will expand to accomodate
        /// whatever is put in to it.
        /// </summary>
        ButtonExpanding,        
        /// <summary>
        /// A button spacer to be added on a toolbar. Since a toolbar surface is different
        /// the buttons need to be inset from the border.
        /// </summary>
        ButtonToolBar,          
        /// <summary>
        /// To be used after a button-bar spacer to visually separate a function from another.
        /// </summary>
        ButtonSeparateFunction, 
        /// <summary>
        /// A spacer column that makes it easy to set a grid up so that the labels and data
        /// items will align correctly.
        /// </summary>
        SeparatorLabelData 
    };
}
