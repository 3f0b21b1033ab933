/*
 * Holds a menu entry's header text and command parameter.
 */
namespace ModelView
{
  public class MenuItemDescriptor
  {
    public MenuItemDescriptor()
    {
    }

    public string Header { get; set; }
    public string CommandParameter { get; set; }
  }
}
