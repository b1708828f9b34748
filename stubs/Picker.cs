// Stand-in for the host program's API (the host can't be had here): picking in the model view is
// typed on standard input, and drawing in the view is written to standard output.
// Input format, one answer a line, numbers in the invariant culture, separated by blanks or commas:
//   PickObject: the id number of an object in the model (its prompt is printed first)
//   PickPoints: two lines "x y z", one point each
//   PickLine:   one line "x1 y1 z1 x2 y2 z2"; an empty line or the end of input ends picking
//               (ApplicationException, as when the user interrupts)
// Coordinates are in the current work plane. An empty line or the end of input also interrupts
// PickObject and PickPoints.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model.UI
{
    public class Picker
    {
        public enum PickObjectEnum { PICK_ONE_OBJECT }
        public enum PickPointEnum { PICK_TWO_POINTS }

        /// <summary>The object whose id is typed, as selected in the current plane.</summary>
        public ModelObject PickObject(PickObjectEnum type, string prompt)
        {
            Console.Out.WriteLine(prompt);
            string line = ReadAnswer();
            int id;
            if (!int.TryParse(line.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                throw new FormatException("An object id number was expected: " + line);
            ModelObject picked = new Tekla.Structures.Model.Model().SelectModelObject(new Identifier(id));
            if (picked == null) throw new ArgumentException("No object with id " + id + " in the model.");
            return picked;
        }

        public ArrayList PickPoints(PickPointEnum type)
        {
            var points = new ArrayList();
            for (int i = 0; i < 2; i++) points.AddRange(ReadPoints(1));
            return points;
        }

        public ArrayList PickLine() { return ReadPoints(2); }

        private static string ReadAnswer()
        {
            string line = Console.In.ReadLine();
            if (string.IsNullOrWhiteSpace(line)) throw new ApplicationException("Picking interrupted by the user.");
            return line;
        }

        private static ArrayList ReadPoints(int count)
        {
            string line = ReadAnswer();
            double[] n = line.Split(new[] { ' ', '\t', ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
            if (n.Length != 3 * count) throw new FormatException(3 * count + " numbers were expected: " + line);
            var points = new ArrayList();
            for (int i = 0; i < count; i++) points.Add(new Point(n[3 * i], n[3 * i + 1], n[3 * i + 2]));
            return points;
        }
    }

    /// <summary>Draws in the view by writing what is drawn (current-plane coordinates) to standard output.</summary>
    public class GraphicsDrawer
    {
        public bool DrawLineSegment(Point p1, Point p2)
        {
            Console.Out.WriteLine("draw line " + p1 + " " + p2);
            return true;
        }

        public bool DrawText(Point p, string text)
        {
            Console.Out.WriteLine("draw text " + p + " " + text);
            return true;
        }
    }
}
