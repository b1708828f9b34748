/*
 * Cuts the bottoms off stair deck plates at a common level set by the lowest deck and the plugin's
 * bottom offset. CutStairPlates orders the decks by height and fixes the level from the first one.
 * It then hands each deck that reaches below that level to createVerticalPlateForChamfer. That
 * method inserts a temporary plate, cuts the deck with it as a boolean part, and then deletes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Model;
using Tekla.Structures.Geometry3d;
using CS_Spiral_concrete_stairs_Net_m006;
using cs_net_lib;
using Model = Tekla.Structures.Model.Model;

class StairPlateProcessor
{
    Model model;
    PluginData data;

    internal StairPlateProcessor(PluginData aData, Model aModel)
    {
        model = aModel;
        data = aData;
    }

    internal void CutStairPlates(List<ContourPlate> decks)
    {
        // Ascending order puts the lowest deck at index 0, which alone sets the threshold.
        List<ContourPlate> orderedDecks = decks.OrderBy(c => c.GetSolid().MaximumPoint.Z).ToList();

        double chamferTopThreshold = 0.0;
        if (data.stairsBottomOffset > 0)
        {
            for (int i = 0; i < orderedDecks.Count; i++)
            {
                bool shouldChamfer = false;

                ContourPlate deck = orderedDecks[i];
                // The deck's top is read from its first contour point's Z, not from the solid's
                // maximum.
                double deckTopZ = ((Point)deck.Contour.ContourPoints[0]).Z;

                if (i == 0)
                {
                    // Example: lowest top 3000 and offset 200 give a threshold of 2800 for every
                    // deck.
                    chamferTopThreshold = deckTopZ - data.stairsBottomOffset;
                }

                foreach (ContourPoint deckPoint in deck.Contour.ContourPoints)
                {
                    // A point's bottom is the top minus |DZ2|, so DZ2 = -300 gives 2700, which is
                    // below 2800, and one such point is enough to cut.
                    double currentChamferDz = deckTopZ - Math.Abs(deckPoint.Chamfer.DZ2);
                    if (Compare.LT(currentChamferDz, chamferTopThreshold))
                    {
                        shouldChamfer = true;
                    }
                }

                if(shouldChamfer)
                {
                    createVerticalPlateForChamfer(deck, chamferTopThreshold);
                }
            }
        }
        else
        {
            // A negative offset is reset to zero in the shared plugin data.
            data.stairsBottomOffset = 0.0;
        }
    }

    void createVerticalPlateForChamfer(ContourPlate deck, double chamferTopZ)
    {
        // Cut the deck with a block spanning its whole extent from the given level downwards
        Point maxPoint = deck.GetSolid(Solid.SolidCreationTypeEnum.FITTED).MaximumPoint;
        Point minPoint = deck.GetSolid(Solid.SolidCreationTypeEnum.FITTED).MinimumPoint;

        // DZ2 is the negative of the deck's fitted height.
        Chamfer chamfer = new Chamfer { Type = Chamfer.ChamferTypeEnum.CHAMFER_NONE, X=0, Y=0, DZ1=0, DZ2 = -Math.Abs(maxPoint.Z - minPoint.Z) };

        Contour contour = new Contour();
        // The 1-unit margin in X and Y lets the cutter overlap the deck's edges.
        contour.AddContourPoint(new ContourPoint(new Point(minPoint.X - 1, minPoint.Y - 1, chamferTopZ), chamfer));
        contour.AddContourPoint(new ContourPoint(new Point(maxPoint.X + 1, minPoint.Y - 1, chamferTopZ), chamfer));
        contour.AddContourPoint(new ContourPoint(new Point(maxPoint.X + 1, maxPoint.Y + 1, chamferTopZ), chamfer));
        contour.AddContourPoint(new ContourPoint(new Point(minPoint.X - 1, maxPoint.Y + 1, chamferTopZ), chamfer));

        var plateForChamfer = new ContourPlate();
        plateForChamfer.Class = StringResolver.LookupString(8640);
        plateForChamfer.Contour = contour;
        plateForChamfer.Profile = deck.Profile;
        plateForChamfer.Insert();

        var booleanPartForChamfer = new BooleanPart();
        booleanPartForChamfer.Father = deck;
        booleanPartForChamfer.OperativePart = plateForChamfer;
        booleanPartForChamfer.Insert();

        // The plate is deleted only after the boolean part has been inserted with it as the
        // operative part.
        plateForChamfer.Delete();
    }
}
