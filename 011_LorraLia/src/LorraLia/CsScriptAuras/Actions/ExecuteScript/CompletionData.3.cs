/*
 * One entry in an AvalonEdit completion list: the same text is shown in the list and inserted into
 * the document. The description is a stored string prefix followed by that text. Image and
 * Priority are never assigned, so they stay null and 0. Equality and hashing both use Text, so
 * entries with equal text count as duplicates.
 */
namespace LorraLia.CsScriptAuras.Actions.ExecuteScript
{
	internal sealed class CompletionData : global::ICSharpCode.AvalonEdit.CodeCompletion.ICompletionData
	{
		private readonly global::System.Windows.Media.ImageSource image;

		private readonly string text;

		private readonly object content;

		private readonly object description;

		private readonly double priority;

		public CompletionData(string text)
		{
			this.text = text;
			content = text;
			// The first call loads StringResources' whole table; id 14802 must be present in it or
			// this throws.
			description = StringResources.Get(14802) + text;
		}

		public void Complete(global::ICSharpCode.AvalonEdit.Editing.TextArea textArea, global::ICSharpCode.AvalonEdit.Document.ISegment completionSegment, global::System.EventArgs insertionRequestEventArgs)
		{
			textArea.Document.Replace(completionSegment, Text);
		}

		public global::System.Windows.Media.ImageSource Image
		{
			get
			{
				return image;
			}
		}

		public string Text
		{
			get
			{
				return text;
			}
		}

		public object Content
		{
			get
			{
				return content;
			}
		}

		public object Description
		{
			get
			{
				return description;
			}
		}

		public double Priority
		{
			get
			{
				return priority;
			}
		}

		private bool Equals(CompletionData other)
		{
			return Text == other.Text;
		}

		public override bool Equals(object obj)
		{
			// Same reference returns the table value at index 0, and a non-CompletionData argument
			// returns index 1. Otherwise the two Text values are compared.
			if (!ReferenceEquals(this, obj))
			{
				CompletionData other = obj as CompletionData;
				if (other != null)
				{
					return Equals(other);
				}
				return ConstantResources.GetInt32(1) != 0;
			}
			return ConstantResources.GetInt32(0) != 0;
		}

		public override int GetHashCode()
		{
			return (Text != null) ? Text.GetHashCode() : ConstantResources.GetInt32(1);
		}
	}
}
