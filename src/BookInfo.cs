/// <summary>
/// A serializable holder for a book, a reading and a category, all strings.
/// </summary>
[System.Serializable]
public class BookInfo
{
    public string book;
    public string read;
    public string category;
}
