// The board's tiles, built from the game's components as its prefabs would hold them. The Stage
// scene places them on the board; the same tiles are registered as prefabs under Resources
// "Tiles/<name>" for the level editor and the custom level loader. There is no art: meshes are
// renderers with a plain material.
using System;
using System.Collections.Generic;
using BrivaRix.UI;
using BrivaRix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Each builder creates one tile as a GameObject tree and returns its root, parented under the
    /// given transform. Most builders go through Block&lt;T&gt;, which gives the tile its block
    /// script and a one-block group. Place then puts a built tile on a board cell, and Register
    /// turns every entry of Kinds into a resource.
    /// </summary>
    public static class Tiles
    {
        /// <summary>Grid index to world position: index i sits at i - 3.5.</summary>
        public static Vector3 At(int x, int z, float y) { return new Vector3(x - 3.5f, y, z - 3.5f); }

        /// <summary>Every tile kind by its prefab name, as the editor's palette names them.</summary>
        public static readonly Dictionary<string, Func<Transform, GameObject>> Kinds = new Dictionary<string, Func<Transform, GameObject>>
        {
            { "Ground", Ground }, { "Water", Water }, { "Goal", p => Goal(p, true) }, { "Start", Start },
            { "Platform", Platform }, { "Switch", Switch }, { "Fabricator", Fabricator }, { "Activator", Activator },
            { "Block", p => Block(p, "Block") }, { "Mirror_1", p => Mirror(p, 1) }, { "Mirror_2", p => Mirror(p, 2) },
            { "Laser_1", p => Laser(p, 0) }, { "Laser_2", p => Laser(p, 1) }, { "Laser_3", p => Laser(p, 2) }, { "Laser_4", p => Laser(p, 3) },
            { "LaserSwitch", LaserSwitch }, { "PlatformLaserBlue", LaserPlatform }, { "Bridge", Bridge },
        };

        /// <summary>
        /// Fabricator copies this into its toCreate field, so it stays null unless Register's
        /// callback has built it before Fabricator runs.
        /// </summary>
        private static GameObject createdBlock;

        /// <summary>Registers each tile kind as a prefab under Resources "Tiles/...", and the dialogue
        /// box prefab "RPGDialog".</summary>
        public static void Register()
        {
            // Inside this callback every builder gets a null parent, so each registered tile is a
            // root object of its own.
            Engine.BuildPrefab<object>(() =>
            {
                // This must come before the Kinds loop, because the Fabricator entry in that loop
                // reads createdBlock.
                createdBlock = Block(null, "CreatedBlock");
                // Each entry is invoked once, so every resource is a freshly built object; the
                // Goal entry always passes customLevel as true.
                foreach (var kind in Kinds) Engine.RegisterResource("Tiles/" + kind.Key, kind.Value(null));
                GameObject dialog = Make.Tmp("RPGDialog", null).gameObject;
                dialog.AddComponent<RPGDialog>();
                Engine.RegisterResource("RPGDialog", dialog);
                return null;
            });
        }

        /// <summary>
        /// Shared core of most tiles: a grey renderer whose material is named after the root, a
        /// one-by-one block of type T on grid row y, and a GreaterBlockScript group holding only
        /// that block. Floor tiles use y 0 and movable things use 1, and Place lifts row-1 tiles to
        /// height 1.
        /// </summary>
        private static T Block<T>(GameObject root, int y) where T : BlockScript
        {
            root.AddComponent<MeshRenderer>().sharedMaterial = Make.Material(root.name, Color.gray);
            T block = root.AddComponent<T>();
            block.yPositionInGrid = y;
            block.xLength = 1;
            block.yLength = 1;
            // The block and its group point at each other, through blockScriptList here and
            // greaterBlockScript below.
            GreaterBlockScript group = root.AddComponent<GreaterBlockScript>();
            group.yPositionInGrid = y;
            group.blockScriptList = new List<BlockScript> { block };
            block.greaterBlockScript = group;
            return block;
        }

        /// <summary>Puts a tile on board cell x,z: its group and blocks take the cell.</summary>
        public static GameObject Place(GameObject tile, int x, int z)
        {
            GreaterBlockScript group = tile.GetComponent<GreaterBlockScript>();
            // Only a group on row 1 lifts the tile; a tile without a group, such as Water, stays
            // at height 0. For example, a Block placed at 2,3 ends up at (-1.5, 1, -0.5).
            float y = group != null && group.yPositionInGrid == 1 ? 1f : 0f;
            tile.transform.localPosition = At(x, z, y);
            // Tiles without a group are only moved, and no grid values are set for them.
            if (group != null)
            {
                group.xPositionInGrid = x;
                group.zPositionInGrid = z;
                // Every block in the group gets the same cell and the group's row.
                foreach (BlockScript b in group.blockScriptList) b.UpdateVariables(x, group.yPositionInGrid, z);
            }
            return tile;
        }

        /// <summary>
        /// Call this only after Block&lt;T&gt;: it needs the root's MeshRenderer and BlockScript,
        /// and GetComponent returns null without them.
        /// </summary>
        private static ColourApplicator Colours(GameObject root)
        {
            ColourApplicator colours = root.AddComponent<ColourApplicator>();
            colours.targetRenderers = new List<MeshRenderer> { root.GetComponent<MeshRenderer>() };
            root.GetComponent<BlockScript>().colourApplicator = colours;
            return colours;
        }

        /// <summary>The number over a linked tile in the editor.</summary>
        private static void LinkLabel(GameObject root)
        {
            // The canvas sits under the tile so the label follows it, and ObjectLinkUI gets a
            // reference back to the tile root.
            GameObject canvas = Make.Ui("LinkUI", root.transform, typeof(Canvas));
            GameObject label = Make.Ui("LinkLabel", canvas.transform);
            ObjectLinkUI link = label.AddComponent<ObjectLinkUI>();
            link.objectPosition = root;
            link.canvas = canvas.GetComponent<Canvas>();
            link.linkString = Make.Label("Link", label.transform);
        }

        /// <summary>The four push arrows that GreaterBlockScript finds by name, and the highlight.</summary>
        private static void Arrows(GameObject root)
        {
            // The arrow objects keep these exact names, since the names are how they are found.
            GameObject canvas = Make.Ui("ArrowCanvas", root.transform);
            foreach (string arrow in new[] { "LeftArrowUI", "RightArrowUI", "DownArrowUI", "UpArrowUI" })
                Make.Ui(arrow, canvas.transform, typeof(Image), typeof(Animator));
            GameObject highlight = Make.Obj("Highlight", root.transform, typeof(ParticleSystem));
            // The highlight starts hidden.
            highlight.SetActive(false);
            Make.Obj("Halo", root.transform, typeof(ParticleSystem));
            Make.Obj("sparks", root.transform, typeof(ParticleSystem));
            // Only tiles built through Arrows get a root collider: blocks, mirrors and the bridge.
            root.AddComponent<BoxCollider>();
            // Call this after Block<T>, so that the script looked up here is already on the root;
            // the highlight goes to whichever of the two scripts the tile has.
            MoveableObstacleScript moveable = root.GetComponent<MoveableObstacleScript>();
            if (moveable != null) moveable.objectHighlightParticle = highlight;
            BridgeScript bridge = root.GetComponent<BridgeScript>();
            if (bridge != null) bridge.objectHighlightParticle = highlight;
        }

        public static GameObject Ground(Transform parent)
        {
            GameObject root = Make.Obj("Ground", parent);
            // A plain floor cell on row 0.
            Block<FloorScript>(root, 0);
            return root;
        }

        /// <summary>Water is a cell with no floor: only the flowing surface.</summary>
        public static GameObject Water(Transform parent)
        {
            GameObject root = Make.Obj("Water", parent, typeof(MeshRenderer), typeof(GE_FF_WaterFlow));
            root.GetComponent<MeshRenderer>().sharedMaterial = Make.Material("Water", Color.blue);
            return root;
        }

        /// <summary>The goal: a custom level's goal tile in the editor's prefab, the stage's own otherwise.</summary>
        public static GameObject Goal(Transform parent, bool customLevel)
        {
            GameObject root = Make.Obj("Goal", parent);
            // The two goal kinds differ only in their block script; both sit on row 0.
            if (customLevel) Block<CustomLevelGoalTile>(root, 0);
            else Block<GoalTileScript>(root, 0);
            return root;
        }

        /// <summary>The player's start: a group holding the object named "Player".</summary>
        public static GameObject Start(Transform parent)
        {
            // Builds its own group instead of using Block<T>, because the player lives on a child
            // object and the tile has no renderer.
            GameObject root = Make.Obj("Start", parent);
            GameObject body = Make.Obj("Player", root.transform, typeof(BoxCollider), typeof(PathfindingScript));
            PlayerScript player = body.AddComponent<PlayerScript>();
            player.yPositionInGrid = 1;
            Make.Set(player, "maleAnimator", Make.Animator("MaleCharacter", body.transform));
            Make.Set(player, "femaleAnimator", Make.Animator("FemaleCharacter", body.transform));
            player.teleportAnimator = Make.Animator("Teleport", body.transform);
            GameObject beam = Make.Obj("TractorBeam", body.transform, typeof(ParticleSystem));
            player.beamObject = beam;
            player.beamParticleSystem = new[] { beam.GetComponent<ParticleSystem>() };
            // The player and its pathfinding component each get a reference to the other.
            Make.Set(player, "pathfindingScript", body.GetComponent<PathfindingScript>());
            Make.Set(body.GetComponent<PathfindingScript>(), "playerScript", player);
            GreaterBlockScript group = root.AddComponent<GreaterBlockScript>();
            // Row 1, so Place lifts the start tile to height 1.
            group.yPositionInGrid = 1;
            group.blockScriptList = new List<BlockScript> { player };
            player.greaterBlockScript = group;
            return root;
        }

        public static GameObject Platform(Transform parent)
        {
            GameObject root = Make.Obj("Platform", parent);
            Block<PlatformScript>(root, 0);
            Colours(root);
            LinkLabel(root);
            return root;
        }

        public static GameObject Switch(Transform parent)
        {
            GameObject root = Make.Obj("Switch", parent);
            SwitchScript s = Block<SwitchScript>(root, 0);
            // The button model is a child, raised slightly above the tile.
            Make.Obj("switch_round_button01_geo", root.transform, new Vector3(0, 0.1f, 0));
            Make.Set(s, "highlights", new[] { Make.Obj("SwitchHighlight", root.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>() });
            Make.Set(s, "duration", 0.2f);
            Colours(root);
            LinkLabel(root);
            return root;
        }

        private static SwitchMaterialsScript Lights(GameObject root)
        {
            // The lamp is a child with its own renderer, apart from the tile's renderer.
            GameObject lamp = Make.Obj("Lamp", root.transform, typeof(MeshRenderer));
            SwitchMaterialsScript lights = lamp.AddComponent<SwitchMaterialsScript>();
            // The array order is the Off material first, then the On material.
            Make.Set(lights, "materials", new[] { Make.Material("Off", Color.gray), Make.Material("On", Color.green) });
            return lights;
        }

        public static GameObject Activator(Transform parent)
        {
            GameObject root = Make.Obj("Activator", parent);
            ActivatorScript a = Block<ActivatorScript>(root, 0);
            Make.Set(a, "sms", Lights(root));
            return root;
        }

        public static GameObject Fabricator(Transform parent)
        {
            GameObject root = Make.Obj("Fabricator", parent);
            FabricatorScript f = Block<FabricatorScript>(root, 0);
            // Fabricator is null unless Register has already built createdBlock.
            Make.Set(f, "toCreate", createdBlock);
            Make.Set(f, "fabricatorHead", Make.Obj("Head", root.transform, new Vector3(0, 1.3f, 0)).transform);
            Make.Set(f, "anim", Make.Animator("Printer", root.transform));
            return root;
        }

        /// <summary>A moveable block; "CreatedBlock" is the one a fabricator builds, with its mask.</summary>
        public static GameObject Block(Transform parent, string name)
        {
            GameObject root = Make.Obj(name, parent);
            // The name alone chooses the type: "CreatedBlock" gives a made block with a Mask
            // child, and any other name, such as "Block", gives a plain movable block. Both sit on
            // row 1.
            if (name == "CreatedBlock")
            {
                CreatedMovableObstacleScript made = Block<CreatedMovableObstacleScript>(root, 1);
                Make.Set(made, "mask", Make.Obj("Mask", root.transform, new Vector3(0, 5f, 0)).transform);
            }
            else Block<MoveableObstacleScript>(root, 1);
            Arrows(root);
            return root;
        }

        /// <summary>Mirror_1 turns a beam as "/" does (+x to +z), Mirror_2 as "\" (+x to -z).</summary>
        public static GameObject Mirror(Transform parent, int orientation)
        {
            GameObject root = Make.Obj("Mirror_" + orientation, parent);
            MirrorScript m = Block<MirrorScript>(root, 1);
            // Entries follow the Laser rotation numbering. Reading the array as incoming direction
            // to outgoing direction, Mirror_1 sends 1 (+x) to 0 (+z) and Mirror_2 sends 1 (+x) to
            // 2 (-z). Each array is its own inverse, so a beam reflected back the other way
            // retraces its path.
            Make.Set(m, "reflectionDirection", orientation == 1 ? new[] { 1, 0, 3, 2 } : new[] { 3, 2, 1, 0 });
            Arrows(root);
            return root;
        }

        /// <summary>A laser facing rotation 0 (+z), 1 (+x), 2 (-z) or 3 (-x).</summary>
        public static GameObject Laser(Transform parent, int rotation)
        {
            // Names are one-based, so rotation 0 gives "Laser_1", matching the keys in Kinds.
            GameObject root = Make.Obj("Laser_" + (rotation + 1), parent);
            LaserScript l = Block<LaserScript>(root, 1);
            Make.Set(l, "rotation", rotation);
            // The beam is a child line renderer, and the laser script is given a reference to it.
            GameObject beam = Make.Obj("Beam", root.transform, typeof(LineRenderer), typeof(AnimateLaser));
            beam.GetComponent<LineRenderer>().sharedMaterials = new[] { Make.Material("Beam", Color.red) };
            Make.Set(l, "lineRenderer", beam.GetComponent<LineRenderer>());
            return root;
        }

        public static GameObject LaserSwitch(Transform parent)
        {
            GameObject root = Make.Obj("LaserSwitch", parent);
            LaserSwitchScript s = Block<LaserSwitchScript>(root, 1);
            // One lamp, passed in as a one-element array.
            Make.Set(s, "switchMaterialScripts", new[] { Lights(root) });
            return root;
        }

        public static GameObject LaserPlatform(Transform parent)
        {
            // A floor tile on row 0, with no colours or link label.
            GameObject root = Make.Obj("PlatformLaserBlue", parent);
            Block<LaserPlatformScript>(root, 0);
            return root;
        }

        public static GameObject Bridge(Transform parent)
        {
            GameObject root = Make.Obj("Bridge", parent);
            // The bridge is on the floor row, but Arrows still gives it a collider and hands the
            // highlight to its BridgeScript.
            Block<BridgeScript>(root, 0);
            Arrows(root);
            return root;
        }
    }
}
