/*
 * Lays out a serializable grid of GUI cells. columnWidths and rowHeights hold normalized boundary
 * positions, one more than the cell count, which GetRect, GetRectColumn and GetRectRow map into a
 * container through Aspect.TransformFromRect and shrink by pixel margins. UpdateArrays must run
 * after columns or rows change: it resets mismatched boundary lists to even spacing and rebuilds
 * styleBlend, one GUIStyle per cell mixed from the column and row style lists, which GetSyle then
 * reads.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TableSettings
{
	public int columns = 1;
	public int rows = 1;
	public List<float> columnWidths = new List<float>(new float[] { 0.0f, 1.0f }); /// size = columns + 1
	public List<float> rowHeights = new List<float>(new float[] { 0.0f, 1.0f });    /// size = rows + 1
	public Vector2 shrinkRowPixels = Vector2.zero;
	public Vector2 shrinkCellPixels = Vector2.zero;

	public List<TableStyle> columnStyles = new List<TableStyle>();
	public List<TableStyle> rowStyles = new List<TableStyle>();
	/// <summary>
	/// Only rowStyleWrapping gets the initializer; columnStyleWrapping starts at the enum's default
	/// value.
	/// </summary>
	public StyleWrap columnStyleWrapping, rowStyleWrapping = StyleWrap.repeat;

	[HideInInspector] public StyleArray[] styleBlend;

	/// <summary>
	/// Returns count evenly spaced values from 0 to 1, e.g. count 3 gives 0, 0.5, 1; count 1 gives
	/// just 0 and count 0 an empty list.
	/// </summary>
	private List<float> GetEqualDistribution(int count)
	{
		List<float> outputList = new List<float>(Mathf.Max(2, count));
		float val = 0.0f;
		for (int i = 0; i < count; i++)
		{
			outputList.Add(val);
			val += (1.0f / (count - 1));
		}
		return outputList;
	}

	public void UpdateArrays()
	{
		int ctSize = Mathf.Max(0, columns + 1); // columns
		int rtSize = Mathf.Max(0, rows + 1); // rows

		if (columnWidths.Count != ctSize) { columnWidths = GetEqualDistribution(ctSize); }
		if (rowHeights.Count != rtSize) { rowHeights = GetEqualDistribution(rtSize); }

		if (ctSize > 1 && rtSize > 1) { MakeBlend(ctSize - 1, rtSize - 1); }
	}

	/// <summary>
	/// inner clamps into 0..max-1, any other mode wraps with modulo after raising negatives to 0;
	/// with max 3, pos 4 gives 2 under inner and 1 otherwise. max must be positive, which the
	/// callers' Count checks ensure.
	/// </summary>
	private int Wrap(int pos, int max, StyleWrap wrap)
	{
		switch (wrap)
		{
			case StyleWrap.inner:
				return Mathf.Clamp(pos, 0, max - 1);
			default:
				return Mathf.Max(0, pos) % max;
		}
	}

	private void BlendStyles(int col, int row)
	{
		int cStyle = 0, rStyle = 0;
		if (columnStyles.Count > 0) { cStyle = Wrap(col, columnStyles.Count, columnStyleWrapping); }
		if (rowStyles.Count > 0) { rStyle = Wrap(row, rowStyles.Count, rowStyleWrapping); }

		TableStyle cStyleRef = TableStyle.defaultStyle;
		TableStyle rStyleRef = TableStyle.defaultStyle;
		if (cStyle < columnStyles.Count) { cStyleRef = columnStyles[cStyle]; }
		if (rStyle < rowStyles.Count) { rStyleRef = rowStyles[rStyle]; }

		styleBlend[col][row].wordWrap = true;
		// The column style wins for font, font size and background, the row style fills in when
		// the column's is unset, and if neither is set the cell keeps its previous value.
		if (cStyleRef.font != null) { styleBlend[col][row].font = cStyleRef.font; }
		else if (rStyleRef.font != null) { styleBlend[col][row].font = rStyleRef.font; }

		if (cStyleRef.fontSize != 0) { styleBlend[col][row].fontSize = cStyleRef.fontSize; }
		else if (rStyleRef.fontSize != 0) { styleBlend[col][row].fontSize = rStyleRef.fontSize; }

		if (cStyleRef.background != null) { styleBlend[col][row].normal.background = cStyleRef.background; }
		else if (rStyleRef.background != null) { styleBlend[col][row].normal.background = rStyleRef.background; }

		styleBlend[col][row].alignment = cStyleRef.textAlignment;

		// Colors add weighted by their own alpha, e.g. column (1,0,0,0.5) and row (0,0,1,1) give
		// RGB (0.5,0,1) with alpha 1.
		Color blendedColor = cStyleRef.textColor * cStyleRef.textColor.a + rStyleRef.textColor * rStyleRef.textColor.a;
		blendedColor.a = Mathf.Max(cStyleRef.textColor.a, rStyleRef.textColor.a);
		styleBlend[col][row].normal.textColor = blendedColor;

		styleBlend[col][row].contentOffset = (cStyleRef.contentOffset + rStyleRef.contentOffset) / 2;
	}

	private void MakeBlend(int col, int row)
	{
		if (styleBlend == null || col != styleBlend.Length || (styleBlend.Length > 0 && row != styleBlend[0].Length))
		{
			styleBlend = new StyleArray[Mathf.Max(1, col)];
			for (int i = 0; i < col; i++)
			{
				styleBlend[i] = new StyleArray(Mathf.Max(1, row));
				for (int j = 0; j < row; j++)
				{
					styleBlend[i][j] = new GUIStyle();
				}
			}
		}

		for (int i = 0; i < col; i++)
		{
			for (int j = 0; j < row; j++)
			{
				BlendStyles(i, j);
			}
		}
	}

	public Rect GetRect(Rect container, int column, int row)
	{
		// Clamping keeps column + 1 inside the list, so out-of-range cells return the nearest edge
		// cell; the lists need at least two entries.
		column = Mathf.Clamp(column, 0, columnWidths.Count - 2);
		row = Mathf.Clamp(row, 0, rowHeights.Count - 2);

		Vector2 topLeft = Aspect.TransformFromRect(
			new Vector2(columnWidths[column], rowHeights[row]),
			container);
		Vector2 bottomRight = Aspect.TransformFromRect(
			new Vector2(columnWidths[column + 1], rowHeights[row + 1]),
			container);

		// Half the shrink goes on each side: cell edges at 100 and 300 with shrink 10 give x 105
		// and width 190.
		return new Rect(
			topLeft.x + (shrinkCellPixels.x / 2),
			topLeft.y + (shrinkCellPixels.y / 2),
			bottomRight.x - topLeft.x - shrinkCellPixels.x,
			bottomRight.y - topLeft.y - shrinkCellPixels.y);
	}

	public Rect GetRectColumn(Rect container, int column)
	{
		column = Mathf.Clamp(column, 0, columnWidths.Count - 2);

		Vector2 topLeft = Aspect.TransformFromRect(
			new Vector2(columnWidths[column], 0f),
			container);
		Vector2 bottomRight = Aspect.TransformFromRect(
			new Vector2(columnWidths[column + 1], 1f),
			container);

		// Spans the full container height and uses shrinkRowPixels, as GetRectRow does.
		return new Rect(
			topLeft.x + (shrinkRowPixels.x / 2),
			topLeft.y + (shrinkRowPixels.y / 2),
			bottomRight.x - topLeft.x - shrinkRowPixels.x,
			bottomRight.y - topLeft.y - shrinkRowPixels.y);
	}

	public Rect GetRectRow(Rect container, int row)
	{
		row = Mathf.Clamp(row, 0, rowHeights.Count - 2);

		Vector2 topLeft = Aspect.TransformFromRect(
			new Vector2(0f, rowHeights[row]),
			container);
		Vector2 bottomRight = Aspect.TransformFromRect(
			new Vector2(1f, rowHeights[row + 1]),
			container);

		return new Rect(
			topLeft.x + (shrinkRowPixels.x / 2),
			topLeft.y + (shrinkRowPixels.y / 2),
			bottomRight.x - topLeft.x - shrinkRowPixels.x,
			bottomRight.y - topLeft.y - shrinkRowPixels.y);
	}

	/// <summary>
	/// Not clamped; UpdateArrays must have built styleBlend to include this cell.
	/// </summary>
	public GUIStyle GetSyle(int column, int row) { return styleBlend[column][row]; }
}
