using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Render into a rendertexture in gpu a column display
/// </summary>
[CreateAssetMenu(fileName = "ComputeColumnDrawTexture", menuName = "Studio/Compute/Column Draw Texture", order = 100)]
public class DrawingColumnsCompute : ScriptableObject
{
    public ComputeShader shader;

    /// <summary>
    /// Paints a texture with colors and their associated heights onto a RenderTexture
    /// </summary>
    public void PaintColumnTexture(RenderTexture tex, Color[] colors, float[] heights, Color defaultColor, bool fill)
    {
        // Validation runs before any GPU work, so a bad call throws without allocating a buffer or
        // binding the texture.
        ValidateInput(tex, colors, heights, defaultColor);
        Column[] columns = PrepareColumns(colors, heights);
        ApplyColumnsToTexture(tex, columns, defaultColor, fill);
    }

    /// <summary>
    /// Validates input parameters
    /// </summary>
    private void ValidateInput(RenderTexture tex, Color[] colors, float[] heights, Color defaultColor)
    {
        // The kernel writes into the texture directly, so a texture created without random write
        // access is rejected here.
        if (!tex.enableRandomWrite)
        {
            throw new UnityException("RenderTexture must have enableRandomWrtong set to true");
        }

        // Each column pairs one colour with one height, so the two arrays must be the same length.
        if (colors.Length != heights.Length)
        {
            throw new UnityException("Colors and heights need to have the same size");
        }

        // There is exactly one column per pixel column: a 256-pixel-wide texture needs 256 colours
        // and 256 heights.
        if (colors.Length != tex.width)
        {
            throw new UnityException("Colors length and texture width need to be the same size");
        }
    }

    /// <summary>
    /// Prepares column data from colors and heights
    /// </summary>
    private Column[] PrepareColumns(Color[] colors, float[] heights)
    {
        // This is a struct array, so every entry exists already and only its fields are set.
        Column[] columns = new Column[colors.Length];

        for (int i = 0; i < columns.Length; i++)
        {
            columns[i].color = colors[i];
            columns[i].height = heights[i];
        }

        return columns;
    }

    /// <summary>
    /// Applies the column data to the texture using compute shader
    /// </summary>
    private void ApplyColumnsToTexture(RenderTexture tex, Column[] columns, Color defaultColor, bool fill)
    {
        // Find kernel and set texture
        int mainKernel = shader.FindKernel("CSMain");
        shader.SetTexture(mainKernel, "Result", tex);

        // Create and populate compute buffer
        ComputeBuffer dataBuffer = new ComputeBuffer(columns.Length, Marshal.SizeOf(typeof(Column)));
        // The buffer stride is the marshalled size of Column, so the field layout must match the
        // shader's struct.
        dataBuffer.SetData(columns);

        // Set shader parameters
        shader.SetBuffer(mainKernel, "Columns", dataBuffer);
        shader.SetVector("DefaultColor", defaultColor);
        shader.SetBool("Fill", fill);
        shader.SetInt("Panning", 4);

        // Calculate dispatch dimensions
        int dispatchX = tex.width / 15;
        // There is one thread group per texture row.
        int dispatchY = tex.height;

        // Execute compute shader
        shader.Dispatch(mainKernel, dispatchX, dispatchY, 1);

        // Cleanup
        dataBuffer.Release();
        // The buffer is created and freed on every call, so no GPU memory is kept between paints.
        dataBuffer.Dispose();
    }
}

/// <summary>
/// One pixel column as the compute shader reads it: colour, then height (20 bytes).
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct Column
{
    public Color color;
    public float height;
}
