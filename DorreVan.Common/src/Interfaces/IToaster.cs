/*
 * Toast contract that shows a titled message by uid, with either a severity or an image path, and
 * a click callback.
 */
namespace DorreVan.Common.Interfaces
{
    public enum ToastSeverity
    {
        Information,
        Warning,
        Critical
    }

    public delegate void ToasterClickHandler(object _obj, bool _click);

    public interface IToaster
    {
        void Show(string _uid, string _title, string _description, ToastSeverity _severity, ToasterClickHandler _callback);
        void Show(string _uid, string _title, string _description, string _imgPath, ToasterClickHandler _callback);
    }
}
