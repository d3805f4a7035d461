/*
 * Callback that receives the integer ID of a chosen list item.
 */
namespace JalsaNor.Interface
{
    public interface IOnListItemSelected
    {
        void ItemSelected(int id);
    }
}
