using System.Linq;

/// <summary>
/// Lines a customer says, posted one after another.
/// </summary>
[System.Serializable]
public class Dialog
{
    [System.Serializable]
    public class Line
    {
        public string message;
    }

    public Line[] lines;

    public Dialog(string[] messages)
    {
        lines = messages.Select(message => new Line { message = message }).ToArray();
    }
}
