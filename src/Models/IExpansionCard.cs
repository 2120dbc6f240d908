/*
 * Declares an open flag and a data refresh that takes a first-refresh flag and returns a bool.
 */
namespace Model914.Diagnostics.Models
{
    public interface IExpansionCard
    {
        bool IsOpen { get; set; }
        bool RefreshData(bool isFirstRefresh);
    }
}
