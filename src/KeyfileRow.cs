/*
 * Turns one raw keyfile line into a row object: text starting with '#', '/' or character 13
 * becomes a comment row, other text is parsed as a binding, and a binding whose constructor throws
 * is kept as a syntax-error row. Each row also stores its text in the shared _RawText field.
 */
using System;

namespace Keyfile_editor
{
	[Serializable]
	[System.Xml.Serialization.XmlInclude(typeof(CommentRow)), System.Xml.Serialization.XmlInclude(typeof(KeyfileBinding)), System.Xml.Serialization.XmlInclude(typeof(SyntaxErrorRow))]
	[System.Xml.Serialization.XmlInclude(typeof(JoystickWrapper.DXDevice.DXButton)), System.Xml.Serialization.XmlInclude(typeof(JoystickWrapper.DXDevice.DXPOV)), System.Xml.Serialization.XmlInclude(typeof(JoystickWrapper.DXDevice.Key))]

	public abstract class KeyfileRow: ICloneable
	{
		public String _RawText = null;
		object ICloneable.Clone()
		{
			return this.Clone();
		}
		public KeyfileRow Clone()
		{
			// Shallow copy, so reference-typed fields of the clone point at the same objects as
			// the original's.
			return (KeyfileRow)this.MemberwiseClone();
		}
		public abstract String RawText
		{
			get;
		}
		public static KeyfileRow Create(String RawText)
		{
			// Text that is exactly one space or empty yields null instead of a row.
			if(RawText != " " && RawText != "")
			{
				char FirstChar =RawText[0];
				if(FirstChar == '#' || Convert.ToInt32(FirstChar) == 13 || FirstChar == '/')	//"13" is Chr(13)  
				{
					return new CommentRow(RawText); 
				}
				else
				{
					try
					{
						return new KeyfileBinding(RawText);
					}
					catch(Exception)
					{
						// Any exception from the binding parse keeps the line as a syntax-error
						// row instead of propagating.
						return new SyntaxErrorRow(RawText);
					}
				}
			}
			return null;
		}
		[Serializable]
		public class SyntaxErrorRow: KeyfileBinding
		{
			private String Text;
			public SyntaxErrorRow() { }

			public SyntaxErrorRow(String text)
			{
				this.Text = text;
				this._RawText = text;
			}
			public String RawText
			{
				get { return this.Text; }
			}
		}
		[Serializable]
		public class CommentRow: KeyfileRow
		{
			private String Text;

			public CommentRow() { }

			public CommentRow(String text)
			{
				this.Text = text;
				this._RawText = text;
			}
			
			public override String RawText
			{
				get { return this.Text; }
			}
		}
	}
}
