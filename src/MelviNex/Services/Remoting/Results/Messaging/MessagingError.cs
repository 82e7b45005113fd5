/*
 * Messaging error codes with fixed explicit values numbered from 1.
 */
namespace MelviNex.Services.Remoting.Results.Messaging {
    public enum MessagingError {
        MailBoxIsFull = 1,
        RecipientDoesNotExist = 2,
        InvalidAccountToken = 3
    }
}
