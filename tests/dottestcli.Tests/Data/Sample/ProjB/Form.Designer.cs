namespace ProjB
{
    // TODO: auto-generated, left out when auto-generated files are excluded
    public partial class Form
    {
    }
}
