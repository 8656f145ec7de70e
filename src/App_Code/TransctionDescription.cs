/// <summary>The import pages create one before an import; they call nothing on it.</summary>
public class TransctionDescription
{
}
