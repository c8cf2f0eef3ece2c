// Stand-in for the inspector-drawable dictionary base of a serializable-dictionary asset: only the base
// class that the project's SerializableDictionaryBase derives from; it draws nothing here.
public abstract class DrawableDictionary
{
}
