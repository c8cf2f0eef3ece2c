/// <summary>Marks a component as the content of a dialog (what ModalObject's "base" part fetches).</summary>
public interface ModalBase
{
}
