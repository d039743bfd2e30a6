/*
 * Holds key bindings for up, left, down, right and fullscreen, each paired with a BlockGlobal
 * flag, plus an Activate switch. The constructor leaves Activate off, sets every BlockGlobal flag
 * to true and assigns a default integer key code to each binding.
 */
using GARVATRO.OnlineClient;
using System;
using System.Xml.Serialization;
using PELLERIX.CommonPCL;


namespace GARVATRO.DataModel
{
    public class KeyboardConfig
    {
        public KeyboardConfig()
        {
            this.Activate = false;

            this.KeyCodeUp = 175;
            this.BlockGlobalUp = true;

            this.KeyCodeLeft = 177;
            this.BlockGlobalLeft = true;

            this.KeyCodeDown = 174;
            this.BlockGlobalDown = true;

            this.KeyCodeRight = 176;
            this.BlockGlobalRight = true;

            this.KeyCodeFullscreen = 179;
            this.BlockGlobalFullscreen = true;
        }

        public bool Activate { get; set; }

        /// <summary>
        /// Key codes are stored as Int32 with no range check, so any integer is accepted.
        /// </summary>
        public Int32 KeyCodeUp { get; set; }

        public Boolean BlockGlobalUp { get; set; }

        public Int32 KeyCodeLeft { get; set; }

        public Boolean BlockGlobalLeft { get; set; }

        public Int32 KeyCodeDown { get; set; }

        public Boolean BlockGlobalDown { get; set; }

        public Int32 KeyCodeRight { get; set; }

        public Boolean BlockGlobalRight { get; set; }

        public Int32 KeyCodeFullscreen { get; set; }     // toggle fullscreen

        public Boolean BlockGlobalFullscreen { get; set; }
    }
}
