/*
 * Describes a buyable item by stock type and id, with an optional gold value.
 */
namespace MelviNex.Services.Data
{
    public interface IPurchasable
    {
        string stockType { get; }

        string stockId { get; }

        int? goldValue { get; }

    }
}
