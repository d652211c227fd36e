using System.Collections.Generic;
using Newtonsoft.Json;

public enum Item
{
    SendLives,
    SendTickets,
    SendTokens,
    RequestLives,
}

// The gifts and requests list that comes with the friend-gifts event.
public class GameMessage
{
    public List<Gift> Gifts;

    public class Gift
    {
        public object Snapshot;
        public int EntryId;
        public string MessageType;
    }

    // Fills this message from the event argument: a GameMessage, a JSON text or any object of the same shape.
    // No gifts (none sent or an empty list) leaves Gifts null, as MessagePanel reads it.
    public void ToObject(object arg)
    {
        Gifts = null;
        if (arg != null)
        {
            JsonConvert.PopulateObject(arg as string ?? JsonConvert.SerializeObject(arg), this);
        }
        if (Gifts != null && Gifts.Count == 0)
        {
            Gifts = null;
        }
    }
}

public class MessageData
{
    public object snapshot;
    public int entryId;
    public Item item;
}
