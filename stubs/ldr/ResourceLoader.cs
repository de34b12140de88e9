// Stand-in for the outside loader (ldr) that applies the program's hidden resources to a form.
// It decodes nothing and loads nothing: the form keeps what MainForm.resx gives it.
namespace ldr
{
    public static class ResourceLoader
    {
        public static void load_resources(System.Windows.Forms.Form form)
        {
        }
    }
}
