/*
 * Form kinds numbered from zero, so None is 0 and Advanced is 7.
 */
namespace Obrotro.Win32.ObjectPicker {
    public enum DsFormType : int {
        None = 0,
        Objects,
        People,
        Printer,
        Computer,
        Volume,
        Container,
        Advanced,
    }
}
