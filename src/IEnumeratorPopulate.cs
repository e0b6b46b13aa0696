using System.Collections;

/// <summary>
/// A dialog that fills itself over frames; its holder runs Populate as a coroutine.
/// </summary>
public interface IEnumeratorPopulate
{
    IEnumerator Populate();
}
