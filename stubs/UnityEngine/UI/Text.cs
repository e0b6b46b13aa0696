// Stand-in for UnityEngine.UI.Text: a UI label's text (the console device prints it).
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		[SerializeField]
		private string m_Text = "";

		/// <summary>Setting null or empty leaves an empty string.</summary>
		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}
}
