/*
 * Exposes one gold balance that callers can both read and set.
 */
namespace MelviNex.Services.Data
{
    public interface IWallet
    {
        int gold { get; set; }

    }
}
