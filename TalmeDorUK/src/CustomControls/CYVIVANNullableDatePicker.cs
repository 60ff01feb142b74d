namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Date picker styled by its own resource key ("nullableDatePickerStyle"); the null-date
    /// behaviour is that of CYVIVANDatePicker.
    /// </summary>
    public class CYVIVANNullableDatePicker : CYVIVANDatePicker
    {
    }
}
