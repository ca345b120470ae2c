/*
 * Extends WebView with two bindable properties, a string Uri and a bool IsPDF, so both can be set
 * through data binding and styles.
 */
namespace EvraBex.Controls;

public class PDFView : WebView
{
    public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri),
        typeof(string),
        typeof(PDFView));

    public string Uri
    {
        get => (string)GetValue(UriProperty);
        set => SetValue(UriProperty, value);
    }

    /// <summary>
    /// Reads as false until something sets it.
    /// </summary>
    public static readonly BindableProperty IsPDFProperty = BindableProperty.Create(nameof(IsPDF),
        typeof(bool),
        typeof(PDFView),
        false);

    public bool IsPDF
    {
        get => (bool)GetValue(IsPDFProperty);
        set => SetValue(IsPDFProperty, value);
    }
}
