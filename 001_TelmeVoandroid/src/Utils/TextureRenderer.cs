/*
 * The constructor compiles and links the two shaders, fills a direct vertex buffer and creates one
 * texture, so it must run on a thread with a current GLES 2.0 context. Draw then clears the
 * surface to white, uploads the bitmap into that texture, reads positions and texture coordinates
 * from the same interleaved buffer, and draws the quad as a four-vertex triangle strip.
 */
using Android.Graphics;
using Android.Opengl;
using Java.Nio;

namespace TelmeVo.android.Utils;

/// <summary>
/// Draws a bitmap as a textured quad over the whole current EGL surface (GLES 2.0), transformed by
/// the given MVP matrix.
/// </summary>
public class TextureRenderer
{
    /// <summary>
    /// Passes each corner's position through uMVPMatrix and hands its texture coordinate to the
    /// fragment shader unchanged.
    /// </summary>
    private const string VertexShader =
        "uniform mat4 uMVPMatrix;\n" +
        "attribute vec4 aPosition;\n" +
        "attribute vec2 aTextureCoord;\n" +
        "varying vec2 vTextureCoord;\n" +
        "void main() {\n" +
        "  gl_Position = uMVPMatrix * aPosition;\n" +
        "  vTextureCoord = aTextureCoord;\n" +
        "}\n";

    private const string FragmentShader =
        "precision mediump float;\n" +
        "varying vec2 vTextureCoord;\n" +
        "uniform sampler2D sTexture;\n" +
        "void main() {\n" +
        "  gl_FragColor = texture2D(sTexture, vTextureCoord);\n" +
        "}\n";

    // x, y, u, v per corner; v runs downwards as in a bitmap.
    private static readonly float[] QuadVertices =
    [
        -1f, -1f, 0f, 1f,
        1f, -1f, 1f, 1f,
        -1f, 1f, 0f, 0f,
        1f, 1f, 1f, 0f,
    ];

    /// <summary>
    /// Bytes from one corner to the next: four floats, or 16 bytes, for both attributes.
    /// </summary>
    private const int Stride = 4 * sizeof(float);

    private readonly FloatBuffer vertices;
    private readonly int program;
    private readonly int positionHandle;
    private readonly int textureCoordHandle;
    private readonly int mvpMatrixHandle;
    private readonly int samplerHandle;
    private readonly int[] textures = new int[1];

    public TextureRenderer()
    {
        // GL reads vertex data from a direct buffer in native byte order; the 16 floats take 64
        // bytes.
        vertices = ByteBuffer.AllocateDirect(QuadVertices.Length * sizeof(float)).Order(ByteOrder.NativeOrder()).AsFloatBuffer();
        // Put moves the position to the end of the data, so it is reset to 0.
        vertices.Put(QuadVertices).Position(0);

        program = GLES20.GlCreateProgram();
        GLES20.GlAttachShader(program, LoadShader(GLES20.GlVertexShader, VertexShader));
        GLES20.GlAttachShader(program, LoadShader(GLES20.GlFragmentShader, FragmentShader));
        GLES20.GlLinkProgram(program);
        var linked = new int[1];
        GLES20.GlGetProgramiv(program, GLES20.GlLinkStatus, linked, 0);
        // A failed link throws with GL's log instead of leaving an unusable program.
        if (linked[0] != GLES20.GlTrue)
            throw new InvalidOperationException(GLES20.GlGetProgramInfoLog(program));

        positionHandle = GLES20.GlGetAttribLocation(program, "aPosition");
        textureCoordHandle = GLES20.GlGetAttribLocation(program, "aTextureCoord");
        mvpMatrixHandle = GLES20.GlGetUniformLocation(program, "uMVPMatrix");
        samplerHandle = GLES20.GlGetUniformLocation(program, "sTexture");

        // A single texture is reused by every Draw; filtering and edge clamping are set once here,
        // while it is bound.
        GLES20.GlGenTextures(1, textures, 0);
        GLES20.GlBindTexture(GLES20.GlTexture2d, textures[0]);
        GLES20.GlTexParameteri(GLES20.GlTexture2d, GLES20.GlTextureMinFilter, GLES20.GlLinear);
        GLES20.GlTexParameteri(GLES20.GlTexture2d, GLES20.GlTextureMagFilter, GLES20.GlLinear);
        GLES20.GlTexParameteri(GLES20.GlTexture2d, GLES20.GlTextureWrapS, GLES20.GlClampToEdge);
        GLES20.GlTexParameteri(GLES20.GlTexture2d, GLES20.GlTextureWrapT, GLES20.GlClampToEdge);
    }

    public void Draw(int width, int height, Bitmap bitmap, float[] mvpMatrix)
    {
        GLES20.GlViewport(0, 0, width, height);
        GLES20.GlClearColor(1f, 1f, 1f, 1f);
        GLES20.GlClear(GLES20.GlColorBufferBit);
        GLES20.GlUseProgram(program);

        GLES20.GlActiveTexture(GLES20.GlTexture0);
        GLES20.GlBindTexture(GLES20.GlTexture2d, textures[0]);
        // The whole bitmap is uploaded on every call, so each Draw shows the bitmap it was given.
        GLUtils.TexImage2D(GLES20.GlTexture2d, 0, bitmap, 0);

        vertices.Position(0);
        GLES20.GlVertexAttribPointer(positionHandle, 2, GLES20.GlFloat, false, Stride, vertices);
        GLES20.GlEnableVertexAttribArray(positionHandle);
        // Position 2 skips x and y, so this attribute starts at u; with the 16-byte stride, the
        // second corner's u is float 6.
        vertices.Position(2);
        GLES20.GlVertexAttribPointer(textureCoordHandle, 2, GLES20.GlFloat, false, Stride, vertices);
        GLES20.GlEnableVertexAttribArray(textureCoordHandle);

        GLES20.GlUniformMatrix4fv(mvpMatrixHandle, 1, false, mvpMatrix, 0);
        // The sampler reads texture unit 0, the unit made active above.
        GLES20.GlUniform1i(samplerHandle, 0);
        // Four vertices as a strip form two triangles, corners 0,1,2 and 1,2,3, which together
        // cover the square.
        GLES20.GlDrawArrays(GLES20.GlTriangleStrip, 0, 4);
        GLES20.GlDisableVertexAttribArray(positionHandle);
        GLES20.GlDisableVertexAttribArray(textureCoordHandle);
        // Blocks until GL has run every command issued above.
        GLES20.GlFinish();
    }

    private static int LoadShader(int type, string source)
    {
        var shader = GLES20.GlCreateShader(type);
        GLES20.GlShaderSource(shader, source);
        GLES20.GlCompileShader(shader);
        var compiled = new int[1];
        GLES20.GlGetShaderiv(shader, GLES20.GlCompileStatus, compiled, 0);
        // A failed compile throws with the shader's info log.
        if (compiled[0] != GLES20.GlTrue)
            throw new InvalidOperationException(GLES20.GlGetShaderInfoLog(shader));
        return shader;
    }
}
