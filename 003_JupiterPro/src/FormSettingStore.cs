using System.Windows.Forms;
using Microsoft.Win32;

/// <summary>
/// Przechowuje ustawienia okien - pamięta o ich rozmiarze i położeniu.
/// </summary>
public class FormSettingStore
{
    private string regPath;
    private string formName;
    private RegistryKey key;

    public string RegistryPath
    {
        get { return regPath; }
    }

    public string FormName
    {
        get { return formName; }
    }

    public FormSettingStore(string registryPath, string formName)
    {
        regPath = registryPath;
        this.formName = formName;
        // Opens the key, creating it if needed. The path is joined without a separator, so
        // registryPath must end with a backslash, e.g. "Software\\App\\" + "Main".
        key = Registry.CurrentUser.CreateSubKey(registryPath + formName);
    }

    /// <summary>
    /// Zapamiętuje ustawienia okna.
    /// </summary>
    public void SaveSettings(Form form)
    {
        // Minimized windows are skipped so their bounds and state never overwrite the last usable
        // ones. A maximized window keeps the bounds it is restored to.
        if (form.WindowState == FormWindowState.Minimized)
        {
            return;
        }
        System.Drawing.Rectangle bounds = form.WindowState == FormWindowState.Maximized ? form.RestoreBounds : form.Bounds;
        key.SetValue("Height", bounds.Height);
        key.SetValue("Width", bounds.Width);
        key.SetValue("Left", bounds.Left);
        key.SetValue("Top", bounds.Top);
        key.SetValue("WindowState", (int)form.WindowState);
    }


    /// <summary>
    /// Odtwarza ustawienia okna.
    /// </summary>
    public void ApplySettings(Form form)
    {
        // Values were written as DWORDs, so GetValue returns boxed ints. A missing value falls
        // back to the form's current one.
        form.WindowState = (FormWindowState)(int)key.GetValue("WindowState", form.WindowState);
        form.Height = (int)key.GetValue("Height", form.Height);
        form.Width = (int)key.GetValue("Width", form.Width);
        form.Left = (int)key.GetValue("Left", form.Left);
        form.Top = (int)key.GetValue("Top", form.Top);
    }
}
