/*
 * Adds nothing to Text, so it renders and behaves as plain Text.
 */
using UnityEngine.UI;
namespace MinoLix.UI
{
	public class Label : Text
    {
    }
}
