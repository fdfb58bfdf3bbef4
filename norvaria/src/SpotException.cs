/*
 * An application exception that carries its own text in mText, read and replaced through getText
 * and setText.
 */
using System;

namespace norvaria
{
	internal class SpotException : System.ApplicationException
	{
		protected String mText;

		public SpotException(String inText)
		{
			setText( inText );
		}
		
		public void setText(String inText)
		{
			mText = inText;
		}
		
		public String getText()
		{
			return mText;
		}
		
	}
}
