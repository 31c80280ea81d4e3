using System.Windows.Controls;

namespace ValdeLia.UserControls
{
    public class ImagesButton : Button
    {
    }

    public class ImagesRadioButton : RadioButton
    {
    }

    public class ImagesCheckBox : CheckBox
    {
    }

    public class ImagesComboBox : ComboBox
    {
    }

    public class MarkTextBox : TextBox
    {
    }
}
