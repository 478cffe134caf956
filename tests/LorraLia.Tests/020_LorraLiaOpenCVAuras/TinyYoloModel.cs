using Google.Protobuf;

namespace LorraLia.Tests.OpenCVAuras
{
    /// <summary>
    /// Writes a tiny detection model in ONNX form, shaped as a YOLO export: input "images" [1, 3, 32, 32], output
    /// [1, 5, 64] (box centre, size and the score of the one class "red" for each 4x4 cell of the input). A cell's
    /// score is its mean red minus its mean green and blue, so a red cell scores 1 and a gray one about -1/3.
    /// </summary>
    internal static class TinyYoloModel
    {
        private const int Size = 32;
        private const int Cell = 4;
        private const int Cells = Size / Cell;

        public static byte[] Create()
        {
            var kernel = Enumerable.Range(0, 3 * Cell * Cell).Select(x => (x < Cell * Cell ? 1f : -1f) / (Cell * Cell)).ToArray();
            var boxes = new float[4 * Cells * Cells];
            for (var cell = 0; cell < Cells * Cells; cell++)
            {
                boxes[cell] = cell % Cells * Cell + Cell / 2f;
                boxes[Cells * Cells + cell] = cell / Cells * Cell + Cell / 2f;
                boxes[2 * Cells * Cells + cell] = Cell;
                boxes[3 * Cells * Cells + cell] = Cell;
            }

            var graph = Message(x =>
            {
                Field(x, 1, Node("Conv", new[] { "images", "kernel" }, "cells", IntsAttribute("kernel_shape", Cell, Cell), IntsAttribute("strides", Cell, Cell)));
                Field(x, 1, Node("Reshape", new[] { "cells", "shape" }, "scores"));
                Field(x, 1, Node("Concat", new[] { "boxes", "scores" }, "output0", Message(a => { Text(a, 1, "axis"); Number(a, 20, 2); Number(a, 3, 1); })));
                Text(x, 2, "tiny");
                Field(x, 5, FloatTensor("kernel", kernel, 1, 3, Cell, Cell));
                Field(x, 5, LongTensor("shape", 1, 1, Cells * Cells));
                Field(x, 5, FloatTensor("boxes", boxes, 1, 4, Cells * Cells));
                Field(x, 11, ValueInfo("images", 1, 3, Size, Size));
                Field(x, 12, ValueInfo("output0", 1, 5, Cells * Cells));
            });
            return Message(x =>
            {
                Number(x, 1, 8);
                Field(x, 7, graph);
                Field(x, 8, Message(o => Number(o, 2, 13)));
                Field(x, 14, Message(m => { Text(m, 1, "task"); Text(m, 2, "detect"); }));
                Field(x, 14, Message(m => { Text(m, 1, "names"); Text(m, 2, "{0: 'red'}"); }));
                Field(x, 14, Message(m => { Text(m, 1, "imgsz"); Text(m, 2, $"[{Size}, {Size}]"); }));
            });
        }

        private static byte[] Node(string op, string[] inputs, string output, params byte[][] attributes) => Message(x =>
        {
            foreach (var input in inputs)
            {
                Text(x, 1, input);
            }

            Text(x, 2, output);
            Text(x, 4, op);
            foreach (var attribute in attributes)
            {
                Field(x, 5, attribute);
            }
        });

        private static byte[] IntsAttribute(string name, params long[] values) => Message(x =>
        {
            Text(x, 1, name);
            Number(x, 20, 7);
            foreach (var value in values)
            {
                Number(x, 8, value);
            }
        });

        private static byte[] FloatTensor(string name, float[] values, params long[] dims) => Tensor(name, 1, values.SelectMany(BitConverter.GetBytes).ToArray(), dims);

        private static byte[] LongTensor(string name, params long[] values) => Tensor(name, 7, values.SelectMany(BitConverter.GetBytes).ToArray(), values.Length);

        private static byte[] Tensor(string name, int type, byte[] raw, params long[] dims) => Message(x =>
        {
            foreach (var dim in dims)
            {
                Number(x, 1, dim);
            }

            Number(x, 2, type);
            Text(x, 8, name);
            Field(x, 9, raw);
        });

        private static byte[] ValueInfo(string name, params long[] dims) => Message(x =>
        {
            Text(x, 1, name);
            var shape = Message(s => { foreach (var dim in dims) Field(s, 1, Message(d => Number(d, 1, dim))); });
            Field(x, 2, Message(t => Field(t, 1, Message(tt => { Number(tt, 1, 1); Field(tt, 2, shape); }))));
        });

        private static byte[] Message(Action<CodedOutputStream> write)
        {
            using var stream = new MemoryStream();
            var output = new CodedOutputStream(stream);
            write(output);
            output.Flush();
            return stream.ToArray();
        }

        private static void Field(CodedOutputStream output, int field, byte[] value)
        {
            output.WriteTag(field, WireFormat.WireType.LengthDelimited);
            output.WriteBytes(ByteString.CopyFrom(value));
        }

        private static void Text(CodedOutputStream output, int field, string value)
        {
            output.WriteTag(field, WireFormat.WireType.LengthDelimited);
            output.WriteString(value);
        }

        private static void Number(CodedOutputStream output, int field, long value)
        {
            output.WriteTag(field, WireFormat.WireType.Varint);
            output.WriteInt64(value);
        }
    }
}
