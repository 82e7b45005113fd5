/*
 * Message type carrying integer amounts of class credits and gold.
 */
namespace MelviNex.GameState.Entities.Messages {
    public class GiftMessage : MessageData {
        public int  classCredits;
        public int  gold;        
    }
}
