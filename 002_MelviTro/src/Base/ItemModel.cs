/*
 * Combo box entry: ItemName is the text shown through ToString, and Result is the number sent with
 * the remind message.
 */
using GallaNia.Base;

namespace MelviTro.Base
{
  public class ItemModel : ModelBase
  {
    private string itemName = string.Empty;
    private int result = 1;

    public string ItemName
    {
      get
      {
        return this.itemName;
      }
      set
      {
        this.itemName = value;
      }
    }

    public int Result
    {
      get
      {
        return this.result;
      }
      set
      {
        this.result = value;
      }
    }

    public override string ToString()
    {
      return this.itemName.ToString();
    }
  }
}
