/*
 * A serializable pair of settable integers, Line and Position, that can be built empty or from
 * both values; ToString puts both into one labelled string.
 */
using System;

namespace Obrotro.DeliveryServices.Xml.Modifier
{
    [Serializable]
    public class NodeLocation
    {
        public NodeLocation()
        {
            
        }

        public NodeLocation(int line, int position)
        {
            Line = line;
            Position = position;
        }

        public int Line { get; set; }

        public int Position { get; set; }

        public override string ToString()
        {
            return string.Format("NodeLocation: Line: {0}, Position: {1}", Line, Position);
        }
    }
}
