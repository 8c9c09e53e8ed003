using UnityEngine;

public static class TagHelper
{	
	/// <summary>
	/// Maps indices 1 to 7 to titles: 1 bonus, 2 tutorial, 3 to 7 chapters 1 to 5.
	/// </summary>
	public static Tags.Text GetChapterTitle(int chapterIndex)
	{
		switch (chapterIndex) 
		{
			case 1:
				{
					return Tags.Text.T_CHAPTER_BONUS_TITLE;
				}
			case 2:
				{
					return Tags.Text.T_CHAPTER_TUTO_TITLE;
				}
			case 3:
				{
					return Tags.Text.T_CHAPTER_1_TITLE;
				}
			case 4:
				{
					return Tags.Text.T_CHAPTER_2_TITLE;
				}
			case 5:
				{
					return Tags.Text.T_CHAPTER_3_TITLE;
				}
			case 6:
				{
					return Tags.Text.T_CHAPTER_4_TITLE;
				}
			case 7:
				{
					return Tags.Text.T_CHAPTER_5_TITLE;
				}
		}
		
		// Any other index, including 0 or a negative one, gives empty text.
		return Tags.Text.T_EMPTY_TEXT;
	}
}
