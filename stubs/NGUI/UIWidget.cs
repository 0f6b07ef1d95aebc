// Part of the NGUI stand-in: the widgets (UIWidget and its UILabel, UISprite, UITexture), the
// assets they refer to (UIAtlas, UIFont) and NGUIText's alignment. Nothing is drawn: a widget
// only holds its state (colour and alpha, depth, size, pivot, text, sprite...). The alpha of a
// widget is its colour's alpha.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight
	}

	Color mColor = Color.white;
	int mDepth;
	int mWidth = 100;
	int mHeight = 100;
	Pivot mPivot = Pivot.Center;

	public Color color {
		get { return mColor; }
		set { mColor = value; }
	}

	/// <summary>The colour's alpha.</summary>
	public float alpha {
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int depth {
		get { return mDepth; }
		set { mDepth = value; }
	}

	public int width {
		get { return mWidth; }
		set { mWidth = value < 2 ? 2 : value; }
	}

	public int height {
		get { return mHeight; }
		set { mHeight = value < 2 ? 2 : value; }
	}

	public Pivot pivot {
		get { return mPivot; }
		set { mPivot = value; }
	}

	/// <summary>Where the pivot sits in the widget, (0,0) bottom-left to (1,1) top-right.</summary>
	public Vector2 pivotOffset {
		get {
			int p = (int)mPivot;
			float x = (p % 3) * 0.5f;
			float y = 1f - (p / 3) * 0.5f;
			return new Vector2(x, y);
		}
	}

	/// <summary>The widget's rectangle in its own local space (left, bottom, width, height).</summary>
	public Rect localRect {
		get {
			Vector2 po = pivotOffset;
			return new Rect(-po.x * mWidth, -po.y * mHeight, mWidth, mHeight);
		}
	}

	/// <summary>Nothing to fit: the size stays as it is.</summary>
	public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight
	}

	string mText = "";
	int mFontSize = 16;
	NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	UIFont mFont;
	Overflow mOverflow = Overflow.ShrinkContent;
	int mSpacingY;
	bool mEncoding = true;

	/// <summary>The text; null is kept as "".</summary>
	public string text {
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public int fontSize {
		get { return mFontSize; }
		set { mFontSize = value; }
	}

	/// <summary>The font's own size, or the label's size when it has no font.</summary>
	public int defaultFontSize {
		get { return mFont != null ? mFont.mDefaultSize : mFontSize; }
	}

	public NGUIText.Alignment alignment {
		get { return mAlignment; }
		set { mAlignment = value; }
	}

	public UIFont bitmapFont {
		get { return mFont; }
		set { mFont = value; }
	}

	public Overflow overflowMethod {
		get { return mOverflow; }
		set { mOverflow = value; }
	}

	public int spacingY {
		get { return mSpacingY; }
		set { mSpacingY = value; }
	}

	public bool supportEncoding {
		get { return mEncoding; }
		set { mEncoding = value; }
	}
}

public class UISprite : UIWidget
{
	string mSpriteName = "";
	UIAtlas mAtlas;

	public string spriteName {
		get { return mSpriteName; }
		set { mSpriteName = value ?? ""; }
	}

	public UIAtlas atlas {
		get { return mAtlas; }
		set { mAtlas = value; }
	}
}

public class UITexture : UIWidget
{
	Texture mTexture;

	public Texture mainTexture {
		get { return mTexture; }
		set { mTexture = value; }
	}
}

/// <summary>A sprite atlas asset; a localized atlas can stand in for it through replacement.</summary>
public class UIAtlas : MonoBehaviour
{
	UIAtlas mReplacement;

	public UIAtlas replacement {
		get { return mReplacement; }
		set { mReplacement = value == this ? null : value; }
	}
}

/// <summary>A bitmap font asset; a localized font can stand in for it through replacement.</summary>
public class UIFont : MonoBehaviour
{
	UIFont mReplacement;
	internal int mDefaultSize = 16;

	public UIFont replacement {
		get { return mReplacement; }
		set { mReplacement = value == this ? null : value; }
	}
}

public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified
	}
}
