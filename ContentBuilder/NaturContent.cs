// NaturContent: the build task that writes the .xnb files of the sounds, the models and the effects (GLSL in Content/Effects) that MGCB cannot build here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

/// <summary>
/// Execute builds each asset as a byte stream through WriteXnb; the model steps share the vertices
/// and indices lists, so the Patch and Disc calls pile up one mesh and the following WriteModel
/// writes and empties it.
/// </summary>
public class NaturContent : Task
{
    #region Public Properties

    [Required]
    public ITaskItem[] Effects { get; set; }

    /// <summary>
    /// Assets land under this folder in Sounds, Models and Effects subfolders with the .xnb
    /// extension.
    /// </summary>
    [Required]
    public string OutputDir { get; set; }

    #endregion Public Properties

    #region Public Methods

    public override bool Execute()
    {
        // Click lasts 0.05 s, 2205 samples at 44100 Hz; Ding lasts 0.4 s, 17640 samples.
        WriteSound("Click", 2000, 0.05);
        WriteSound("Ding", 880, 0.4);
        // Sphere of 16 columns by 8 rows: v runs from the top pole (y = 1) to the bottom (y = -1),
        // ring is the ring radius, and on a unit sphere the normal equals the position.
        Patch(16, 8, (u, v, c, s) =>
        {
            float ring = (float)Math.Sin(Math.PI * v), y = (float)Math.Cos(Math.PI * v);
            return Vertex(ring * c, y, ring * s, ring * c, y, ring * s, u, v);
        });
        WriteModel("Sphere");
        // Cylinder side from y = 1 down to y = -1 with outward normals (c, 0, s); the two discs
        // close top and bottom.
        Patch(16, 1, (u, v, c, s) => Vertex(c, 1 - 2 * v, s, c, 0, s, u, v));
        Disc(1);
        Disc(-1);
        WriteModel("Cylinder");
        // Cone from the apex at (0, 1, 0) to a unit rim at y = -1; the normal (2c, 1, 2s) is
        // perpendicular to the slope (c, -2, s), since 2c² - 2 + 2s² = 0.
        Patch(16, 1, (u, v, c, s) => Vertex(v * c, 1 - 2 * v, v * s, 2 * c, 1, 2 * s, u, v));
        Disc(-1);
        WriteModel("Cone");
        // Faces 0 to 2 lie at +1 on x, y and z, faces 3 to 5 at -1; the other two coordinates span
        // -1 to 1.
        for (int face = 0; face < 6; face++)
        {
            int axis = face % 3;
            float sign = face < 3 ? 1 : -1;
            Patch(1, 1, (u, v, c, s) =>
            {
                float[] point = new float[3];
                point[axis] = sign;
                point[(axis + 1) % 3] = 2 * u - 1;
                point[(axis + 2) % 3] = 2 * v - 1;
                return Vertex(point[0], point[1], point[2], axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0, u, v);
            });
        }
        WriteModel("Cube");
        // One quad in the z = 0 plane facing +z, with v running top to bottom.
        Patch(1, 1, (u, v, c, s) => Vertex(2 * u - 1, 1 - 2 * v, 0, 0, 0, 1, u, v));
        WriteModel("Plane");
        foreach (ITaskItem effect in Effects)
        {
            WriteEffect(effect.ItemSpec);
        }
        return true;
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Packs eight floats per vertex, position, unit normal and texture coordinate; the normal is
    /// scaled to length 1, so (2, 1, 0) becomes about (0.894, 0.447, 0), and it must not be zero.
    /// </summary>
    private static float[] Vertex(float x, float y, float z, float nx, float ny, float nz, float u, float v)
    {
        float length = (float)Math.Sqrt(nx * nx + ny * ny + nz * nz);
        return new float[] { x, y, z, nx / length, ny / length, nz / length, u, v };
    }

    private void Disc(float y)
    {
        // v is the distance from the centre, so row 0 is all centre points whose cells AddTriangle
        // partly drops, and the texture coordinates map the unit disc into the square 0 to 1.
        Patch(16, 1, (u, v, c, s) => Vertex(v * c, y, v * s, 0, y, 0, 0.5f + 0.5f * v * c, 0.5f + 0.5f * v * s));
    }

    /// <summary>
    /// Samples surface on a (columns + 1) by (rows + 1) grid with u = column / columns, v = row /
    /// rows and the cosine and sine of u times 2π; the last column repeats the first position with
    /// u = 1 so textures meet without a seam.
    /// </summary>
    private void Patch(int columns, int rows, Func<float, float, float, float, float[]> surface)
    {
        int start = vertices.Count;
        for (int row = 0; row <= rows; row++)
        {
            for (int column = 0; column <= columns; column++)
            {
                double angle = 2 * Math.PI * column / columns;
                vertices.Add(surface((float)column / columns, (float)row / rows, (float)Math.Cos(angle), (float)Math.Sin(angle)));
            }
        }
        for (int row = 0; row < rows; row++)
        {
            for (int column = 0; column < columns; column++)
            {
                // Indices start from start because earlier patches of the same model are already
                // in the list; with 16 columns the first cell uses corners 0, 1, 18 and 17 past
                // start.
                int corner = start + row * (columns + 1) + column;
                AddTriangle(corner, corner + 1, corner + columns + 2);
                AddTriangle(corner, corner + columns + 2, corner + columns + 1);
            }
        }
    }

    /// <summary>
    /// Builds the cross product of b - a and c - a one component at a time, summing its squared
    /// length and its dot product with the sum of the three vertex normals.
    /// </summary>
    private void AddTriangle(int a, int b, int c)
    {
        float area = 0, facing = 0;
        for (int i = 0; i < 3; i++)
        {
            int j = (i + 1) % 3, k = (i + 2) % 3;
            float cross = (vertices[b][j] - vertices[a][j]) * (vertices[c][k] - vertices[a][k])
                - (vertices[b][k] - vertices[a][k]) * (vertices[c][j] - vertices[a][j]);
            area += cross * cross;
            facing += cross * (vertices[a][i + 3] + vertices[b][i + 3] + vertices[c][i + 3]);
        }
        // Drops nearly flat triangles, such as those with two corners at a pole, apex or disc
        // centre.
        if (area > 1e-10f)
        {
            // Keeps each triangle's cross product pointing against its normals, so it runs
            // clockwise seen from the side they face; indices are 16-bit, so a model must stay
            // under 32768 vertices.
            indices.AddRange(facing < 0 ? new short[] { (short)a, (short)b, (short)c } : new short[] { (short)a, (short)c, (short)b });
        }
    }

    private void WriteModel(string name)
    {
        // The bounding sphere is centred on the origin with the farthest vertex as radius: 1 for
        // the sphere, √2 for the cylinder rim, √3 for cube corners.
        float radius = 0;
        foreach (float[] vertex in vertices)
        {
            radius = Math.Max(radius, (float)Math.Sqrt(vertex[0] * vertex[0] + vertex[1] * vertex[1] + vertex[2] * vertex[2]));
        }
        WriteXnb("Models/" + name, new string[] { "ModelReader", "VertexBufferReader", "IndexBufferReader", "VertexDeclarationReader" }, 2, writer =>
        {
            writer.Write(1);
            writer.Write((byte)0);
            // The ones fall at 0, 5, 10 and 15, the diagonal of a 4 × 4 identity matrix.
            for (int i = 0; i < 16; i++)
            {
                writer.Write(i % 5 == 0 ? 1f : 0f);
            }
            writer.Write((byte)0);
            writer.Write(0);
            writer.Write(1);
            writer.Write(new byte[] { 0, 1 });
            foreach (float value in new float[] { 0, 0, 0, radius })
            {
                writer.Write(value);
            }
            writer.Write((byte)0);
            // indices.Count / 3 is the triangle count.
            foreach (int value in new int[] { 1, 0, vertices.Count, 0, indices.Count / 3 })
            {
                writer.Write(value);
            }
            writer.Write(new byte[] { 0, 1, 2, 0, 1, 0, 2 });
            // Stride 32 and offsets 0, 12 and 24 match Vertex's three position, three normal and
            // two texture floats.
            foreach (int value in new int[] { 32, 3, 0, 2, 0, 0, 12, 2, 3, 0, 24, 1, 2, 0, vertices.Count })
            {
                writer.Write(value);
            }
            foreach (float[] vertex in vertices)
            {
                foreach (float value in vertex)
                {
                    writer.Write(value);
                }
            }
            writer.Write((byte)3);
            writer.Write(true);
            writer.Write(indices.Count * 2);
            foreach (short index in indices)
            {
                writer.Write(index);
            }
        });
        // Emptying here lets the next model's indices start again from 0.
        vertices.Clear();
        indices.Clear();
    }

    /// <summary>
    /// Writes a mono 16-bit tone at 44100 Hz, amplitude 8000 fading by e^(-5i/count) to about 54 at
    /// the end.
    /// </summary>
    private void WriteSound(string name, double frequency, double seconds)
    {
        int count = (int)(44100 * seconds);
        WriteXnb("Sounds/" + name, new string[] { "SoundEffectReader" }, 0, writer =>
        {
            writer.Write(18);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(44100);
            // 44100 samples of 2 bytes each.
            writer.Write(88200);
            writer.Write((short)2);
            writer.Write((short)16);
            writer.Write((short)0);
            writer.Write(count * 2);
            for (int i = 0; i < count; i++)
            {
                writer.Write((short)(8000 * Math.Sin(2 * Math.PI * frequency * i / 44100) * Math.Exp(-5.0 * i / count)));
            }
            writer.Write(0);
            writer.Write(count);
            // Length in milliseconds, 400 for Ding.
            writer.Write((int)(seconds * 1000));
        });
    }

    /// <summary>
    /// Sections start at lines beginning with @: "technique Name" opens a technique, "vertex" fills
    /// its first shader slot and any other heading the second; text before the first @ is skipped,
    /// and a shader section must follow a technique line.
    /// </summary>
    private void WriteEffect(string file)
    {
        List<string> shaders = new List<string>(), parameters = new List<string>(), techniques = new List<string>();
        List<bool> matrices = new List<bool>();
        List<int[]> passes = new List<int[]>();
        List<int> buffers = new List<int>();
        string[] sections = Regex.Split(File.ReadAllText(file).Replace("\r", ""), "^@", RegexOptions.Multiline);
        for (int i = 1; i < sections.Length; i++)
        {
            string[] head = sections[i].Substring(0, sections[i].IndexOf('\n')).Trim().Split(' ');
            string code = (head[0] == "vertex" ? Prelude : "") + sections[i].Substring(sections[i].IndexOf('\n') + 1);
            if (head[0] == "technique")
            {
                techniques.Add(head[1]);
                passes.Add(new int[] { -1, -1 });
                continue;
            }
            // Sections with identical code share one shader entry.
            if (!shaders.Contains(code))
            {
                shaders.Add(code);
            }
            // A later section of the same kind in one technique overwrites the index; an unset
            // slot stays -1.
            passes[passes.Count - 1][head[0] == "vertex" ? 0 : 1] = shaders.IndexOf(code);
            // Each uniform becomes one parameter by name across all shaders, posFixup excepted;
            // [4] marks a matrix, and each vec4 parameter gets its own constant buffer.
            foreach (Match uniform in Uniform.Matches(code))
            {
                if (uniform.Groups[2].Value != "posFixup" && !parameters.Contains(uniform.Groups[2].Value))
                {
                    parameters.Add(uniform.Groups[2].Value);
                    matrices.Add(uniform.Groups[3].Success);
                    if (uniform.Groups[1].Value == "vec4")
                    {
                        buffers.Add(parameters.Count - 1);
                    }
                }
            }
        }
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write(buffers.Count);
        foreach (int parameter in buffers)
        {
            writer.Write(parameters[parameter]);
            // A vec4[4] takes 64 bytes, four vectors of 16.
            writer.Write((short)(matrices[parameter] ? 64 : 16));
            writer.Write(1);
            writer.Write(parameter);
            writer.Write((short)0);
        }
        writer.Write(shaders.Count);
        foreach (string code in shaders)
        {
            List<int> samplers = new List<int>(), constants = new List<int>();
            foreach (Match uniform in Uniform.Matches(code))
            {
                int parameter = parameters.IndexOf(uniform.Groups[2].Value);
                if (parameter >= 0)
                {
                    (uniform.Groups[1].Value == "vec4" ? constants : samplers).Add(parameter);
                }
            }
            // True only for vertex shaders, the ones given Prelude.
            writer.Write(code.StartsWith(Prelude));
            writer.Write(code.Length);
            writer.Write(Encoding.ASCII.GetBytes(code));
            writer.Write((byte)samplers.Count);
            for (int slot = 0; slot < samplers.Count; slot++)
            {
                // A sampler's slot is its place among this shader's samplers, in code order.
                writer.Write(new byte[] { 0, (byte)slot, (byte)slot, 0 });
                writer.Write(parameters[samplers[slot]]);
                writer.Write((byte)samplers[slot]);
            }
            writer.Write((byte)constants.Count);
            foreach (int parameter in constants)
            {
                // Constants are referred to by their index in buffers, not in parameters.
                writer.Write((byte)buffers.IndexOf(parameter));
            }
            MatchCollection attributes = Attribute.Matches(code);
            writer.Write((byte)attributes.Count);
            foreach (Match attribute in attributes)
            {
                writer.Write(attribute.Groups[1].Value);
                // A name missing from Usages gives -1, written as the byte 255.
                writer.Write((byte)Array.IndexOf(Usages, attribute.Groups[1].Value));
                writer.Write((byte)0);
                writer.Write((short)0);
            }
        }
        writer.Write(parameters.Count);
        for (int parameter = 0; parameter < parameters.Count; parameter++)
        {
            bool constant = buffers.Contains(parameter);
            writer.Write(new byte[] { (byte)(!constant ? 3 : matrices[parameter] ? 2 : 1), (byte)(constant ? 3 : 7) });
            writer.Write(parameters[parameter]);
            writer.Write("");
            writer.Write(0);
            writer.Write(new byte[] { (byte)(!constant ? 0 : matrices[parameter] ? 4 : 1), (byte)(constant ? 4 : 0) });
            writer.Write(0);
            writer.Write(0);
            // Constants get zeroed default data of 16 or 64 bytes, samplers none.
            writer.Write(new byte[!constant ? 0 : matrices[parameter] ? 64 : 16]);
        }
        writer.Write(techniques.Count);
        for (int technique = 0; technique < techniques.Count; technique++)
        {
            writer.Write(techniques[technique]);
            writer.Write(0);
            writer.Write(1);
            writer.Write("");
            writer.Write(0);
            writer.Write(passes[technique][0]);
            writer.Write(passes[technique][1]);
            writer.Write(new byte[3]);
        }
        writer.Write(Encoding.ASCII.GetBytes("MGFX"));
        byte[] body = stream.ToArray();
        // Folds every body byte, the trailing marker included, into the key by xor then multiply,
        // so the same body always gives the same key.
        int key = -2128831035;
        foreach (byte value in body)
        {
            key = (key ^ value) * 16777619;
        }
        WriteXnb("Effects/" + Path.GetFileNameWithoutExtension(file), new string[] { "EffectReader" }, 0, xnb =>
        {
            // The 10 covers the 4 marker bytes, the 2 bytes after them and the 4-byte key ahead of
            // the body.
            xnb.Write(body.Length + 10);
            xnb.Write(Encoding.ASCII.GetBytes("MGFX"));
            xnb.Write(new byte[] { 10, 0 });
            xnb.Write(key);
            xnb.Write(body);
        });
    }

    /// <summary>
    /// Builds the file in memory: header, each reader's length-prefixed name with version 0, then
    /// the content.
    /// </summary>
    private void WriteXnb(string asset, string[] readers, int sharedCount, Action<BinaryWriter> writeContent)
    {
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write(Encoding.ASCII.GetBytes("XNBd"));
        writer.Write(new byte[] { 5, 0, 0, 0, 0, 0, (byte)readers.Length });
        foreach (string reader in readers)
        {
            writer.Write("Microsoft.Xna.Framework.Content." + reader + ", MonoGame.Framework");
            writer.Write(0);
        }
        writer.Write(new byte[] { (byte)sharedCount, 1 });
        writeContent(writer);
        // Offset 6 holds the four zero bytes written after the 5 and 0, now filled with the total
        // length.
        stream.Position = 6;
        writer.Write((int)stream.Length);
        string path = Path.Combine(OutputDir, asset + ".xnb");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, stream.ToArray());
    }

    #endregion Private Methods

    #region Private Fields

    /// <summary>
    /// Vertex shaders get this text in front; fixup scales y by posFixup.y, shifts x and y by
    /// posFixup.zw times w, and maps z from 0..w to -w..w, so 0 becomes -w.
    /// </summary>
    private const string Prelude = "uniform vec4 posFixup;\n"
        + "mat4 xnaMatrix(vec4 m[4]) { return mat4(m[0], m[1], m[2], m[3]); }\n"
        + "vec4 fixup(vec4 p) { p.y *= posFixup.y; p.xy += posFixup.zw * p.ww; p.z = p.z * 2.0 - p.w; return p; }\n";
    /// <summary>
    /// Only vec4 and sampler2D uniforms match; other uniform types never become parameters.
    /// </summary>
    private static readonly Regex Uniform = new Regex(@"uniform\s+(vec4|sampler2D)\s+(\w+)(\[4\])?\s*;");
    private static readonly Regex Attribute = new Regex(@"attribute\s+vec4\s+(\w+)\s*;");
    /// <summary>
    /// An attribute's usage is its index here, 0 for position through 3 for normal.
    /// </summary>
    private static readonly string[] Usages = { "position", "color", "texCoord", "normal" };
    private List<float[]> vertices = new List<float[]>();
    private List<short> indices = new List<short>();

    #endregion Private Fields
}
