/*
 * Builds a posable skeleton from six meshes (skull, body, upper arm, lower arm, hand, eye) read
 * from embedded .x resources and drawn on a Direct3D device. The constructor runs every loader, so
 * Render can draw as soon as the object exists. Each loader cleans its mesh, adds normals if the
 * file has none, and overrides diffuse colours. The public properties store each raw control value
 * and turn it into a scaled angle, with range checks on skull, jaw and eye inputs. Render reads
 * those angles to build parented world matrices: the eyes follow the skull, and the arms chain off
 * a body that turns only with the static yaw.
 */
using System;
using System.IO;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;


namespace VirtualHaunt
{
    public class unitSkeleton : IDisposable
    {
        /// <summary>
        /// The device passed to the constructor; every mesh is loaded on it and drawn through it.
        /// </summary>
        private Device _device;

        //Meshes, Materials and Textures arrays:
        private Mesh _meshSkull = null;
        /// <summary>
        /// Only subset 0 of the arm and hand meshes is drawn, while skull, body and eye draw every
        /// subset.
        /// </summary>
        private Mesh _meshBody = null;
        private Mesh _meshArmUpper = null;
        private Mesh _meshArmLower = null;
        private Mesh _meshHand = null;
        private Mesh _meshEye = null;
        /// <summary>
        /// Render loops over these arrays and indexes them, so each loader must have found at least
        /// one material in its file.
        /// </summary>
        private Material[] _meshSkullMaterials = null;
        private Material[] _meshHandMaterials = null;
        private Material[] _meshBodyMaterials = null;
        private Material[] _meshArmUpperMaterials = null;
        private Material[] _meshArmLowerMaterials = null;
        private Material[] _meshEyeMaterials = null;
        /// <summary>
        /// The loaders size these to match the material count but never assign an element.
        /// </summary>
        private Texture[] _meshSkullTextures = null;
        private Texture[] _meshHandTextures = null;
        private Texture[] _meshBodyTextures = null;
        private Texture[] _meshArmUpperTextures = null;
        private Texture[] _meshArmLowerTextures = null;
        private Texture[] _meshEyeTextures = null;

        //Colors
        private System.Drawing.Color _eyeColor = System.Drawing.Color.Blue;

        /// <summary>
        /// Supplies the embedded resource streams that every loader reads.
        /// </summary>
        private clsFunctions _functions = new clsFunctions();

        //Direction
        private Vector3 _position;
        /// <summary>
        /// Yaw, pitch and roll stored in X, Y and Z, in the order Matrix.RotationYawPitchRoll takes
        /// them; the body turns by the X component only.
        /// </summary>
        private Vector3 _staticYPR;
        /// <summary>
        /// Angles Render actually uses for the skull and eyes: the static direction plus the scaled
        /// head offsets set through Yaw, Pitch and Roll.
        /// </summary>
        private Vector3 _skullYPR;
        private Vector3 _leftArmYPR;
        private Vector3 _rightArmYPR;
        private Vector3 _eyesYPR;
        /// <summary>
        /// The raw fields keep the last value each property was given, even one outside the
        /// accepted range, so the getters return what was set rather than the angle in use.
        /// </summary>
        private Vector3 _rawSkullYPR;
        private Vector3 _rawLeftArmYPR;
        private Vector3 _rawRightArmYPR;
        private Vector3 _rawEyesYPR;
        /// <summary>
        /// jawPosition is added to the skull pitch for skull subsets 0 and 1; the hand values are
        /// pitch angles for the hand matrices.
        /// </summary>
        private float _leftHand, _rightHand, jawPosition, rawJawPosition;
        private float _scale;
        /// <summary>
        /// Adjacency from the most recent Mesh.FromStream; every loader overwrites it and then
        /// passes it to Mesh.Clean.
        /// </summary>
        private GraphicsStream _adj = null;
        private bool _hasBody;
        private int _ID;
        /// <summary>
        /// One full turn, 2π radians, used to wrap the static angles.
        /// </summary>
        private const float rev = 6.2831855f;
        /// <summary>
        /// Exclusive bound for the range-checked position setters; positionXYZ skips the check.
        /// </summary>
        private const float maxPos = 20.0f;
       
        private bool _enabled = false; 

        //to detect redundant calls
        private bool _disposed = false;

        /// <summary>
        /// skullID is only stored and logged; direction seeds both the static and the live skull
        /// angles, so all head, eye and arm offsets start at zero.
        /// </summary>
        public unitSkeleton(Device device, int skullID, Vector3 position, Vector3 direction, float scale, System.Drawing.Color eyeColor, bool hasBody, bool enabled)
        {
            this._device = device;
            this._ID = skullID;
            this._position = position;
            this._staticYPR = direction;
            this._skullYPR = _staticYPR;
            this._scale = scale;
            this._eyeColor = eyeColor;
            this._hasBody = hasBody;
            this._enabled = enabled;

            Console.WriteLine("...............Skeleton " + skullID.ToString() + "..................");

            // Loaders run before any Render call; the eye loader reads _eyeColor, which is
            // assigned above.
            LoadSkullMesh();
            LoadBodyMesh();
            LoadArmUpperMesh();
            LoadArmLowerMesh();
            LoadHandMesh();
            LoadEyeMesh();
        }


        /// <summary>
        /// Only stored here; Render does not check it.
        /// </summary>
        public bool enabled
        {
            get { return _enabled; }
            set { this._enabled = value; }
        }

        public System.Drawing.Color eyeColor
        {
            
            set
            {
                // The colour must be stored before the reload, because LoadEyeMesh copies
                // _eyeColor into eye material 2 while rebuilding the material array.
                this._eyeColor = value;
                _meshEye.Dispose();
                LoadEyeMesh();
            }
        }

        public bool hasBody
        {
            
            set
            {
                // Switches body and arm drawing in Render and the lower bound of positionY; the
                // current Y is not moved back into range.
                this._hasBody = value;
            }
        }
        
        public int ID
        {
            get { return _ID; }
            
        }
        
        public float positionX
        {
            get { return _position.X; }
            set 
            {
                // Values outside the open range (-20, 20) are dropped without notice, leaving the
                // old coordinate.
                if (value < maxPos & value > -maxPos)
                {
                    _position.X = value;
                }
            }
        }
        public float positionY
        {
            get { return _position.Y; }
            set 
            {
                // With a body, Y must stay above -10 (maxPos / 2), so setting -15 is ignored,
                // while without a body the same -15 is accepted.
                if (this._hasBody)
                {
                    if (value < maxPos & value > -maxPos / 2)
                    {
                        _position.Y = value;
                    }
                }
                else
                {
                    if (value < maxPos & value > -maxPos)
                    {
                        _position.Y = value;
                    }
                }
            }
        }
        public float positionZ
        {
            get { return _position.Z; }
            set 
            {
                if (value < maxPos & value > -maxPos)
                {
                    _position.Z = value;
                }
            }
        }
        public Vector3 positionXYZ
        {
            get { return _position; }
            // No range check, so this can place the skeleton outside the bounds the single-axis
            // setters enforce.
            set { _position = value; }
        }
         
        //Overall, static direction
        public Vector3 staticYPR
        {
            get { return _staticYPR; }
            set 
            { 
                // Replaces the whole skull direction as well, discarding any Yaw, Pitch or Roll
                // offsets until those properties are set again.
                _staticYPR = value;
                _skullYPR = value;
            }
        }
        public float staticYaw
        {
            get { return _staticYPR.X; }
            set 
            {
                // Wraps by one turn only: 7.0 becomes about 0.717, but 13.0 becomes about 6.717,
                // which is still above one turn.
                if (value >= rev)
                {
                    value = value - rev;
                }
                else if (value <= -rev)
                {
                    value = value + rev;
                }
                this._staticYPR.X = value;
                // Resets the skull yaw to the bare static value, dropping any offset applied
                // through Yaw.
                _skullYPR.X = this._staticYPR.X; 
            }
        }
        public float staticPitch
        {
            get { return _staticYPR.Y; }
            set 
            { 
                // Same single wrap as staticYaw: exactly 2π becomes 0, and -2π becomes 0.
                if (value >= rev)
                {
                    value = value - rev;
                }
                else if (value <= -rev)
                {
                    value = value + rev;
                }
                // As with yaw, the live skull pitch loses its Pitch offset here.
                this._staticYPR.Y = value;
                _skullYPR.Y = this._staticYPR.Y; 
            }
        }
        public float staticRoll
        {
            get { return _staticYPR.Z; }
            set 
            {
                if (value >= rev)
                {
                    value = value - rev;
                }
                else if (value <= -rev)
                {
                    value = value + rev;
                }
                // As with yaw, the live skull roll loses its Roll offset here.
                this._staticYPR.Z = value;
                _skullYPR.Z = this._staticYPR.Z; 
            }
        }
        
        //Skull direction
        public float Yaw
        {
            get { return _rawSkullYPR.X; }
            // The raw value is stored whatever it is, but only inputs in [-1, 1] change the
            // applied yaw; with static yaw 0.5, Yaw 0.8 gives 1.3, and Yaw 1.5 leaves the previous
            // angle in place.
            set 
            {
                _rawSkullYPR.X = value;
                //apply restrictions
                if (value >= -1 & value <= 1)
                {
                    _skullYPR.X = (value * 1) + _staticYPR.X;
                }
            }
        }
        public float Pitch
        {
            get { return _rawSkullYPR.Y; }
            set 
            {
                _rawSkullYPR.Y = value;
                //apply restrictions
                if (value >= -1 & value <= 1)
                {
                    // Pitch input is halved, so the full input range tilts the skull at most ±0.5
                    // rad around the static pitch; for example -1 gives static pitch - 0.5.
                    _skullYPR.Y = (value * 0.5f) + _staticYPR.Y;
                }
            }
        }
        public float Roll
        {
            get { return _rawSkullYPR.Z; }
            set 
            {
                _rawSkullYPR.Z = value;
                if (value >= -1 & value <= 1)
                {
                    // Roll is halved like pitch and, unlike the others, has no restriction
                    // comment, but it uses the same [-1, 1] check.
                    _skullYPR.Z = (value * 0.5f) + _staticYPR.Z;
                }
                
            }
        }
        public float JawPitch
        {
            get { return rawJawPosition; }
            set 
            {
                // The jaw angle is not offset by any static value; Render adds it on top of the
                // skull pitch for subsets 0 and 1 only.
                rawJawPosition = value;
                //apply restrictions
                if (value >= -1 & value <= 1)
                {
                    jawPosition = value * 1;
                }
            }
        }
        public float eyeYaw
        {
            get { return _rawEyesYPR.X; }
            set 
            {
                // Eye angles are not added to the static direction, because Render composes each
                // eye matrix with the skull rotation.
                _rawEyesYPR.X = value;
                //apply restrictions
                if (value >= -1 & value <= 1)
                {
                    // Scaling by 0.3 limits eye yaw to ±0.3 rad inside the socket; an input of 0.5
                    // gives 0.15.
                    _eyesYPR.X = (value * 0.3f);
                }
            }
        }
        public float eyePitch
        {
            get { return _rawEyesYPR.Y; }
            set 
            {
                // Same [-1, 1] check and 0.3 factor as eyeYaw.
                _rawEyesYPR.Y = value;
                //apply restrictions
                if (value >= -1 & value <= 1)
                {
                    _eyesYPR.Y = (value * 0.3f);
                }
            }
        }
        //Arm Right
        public float armRightTwist
        {
            get { return _rawRightArmYPR.Y; }
            set 
            {
                // Arm inputs have no range check; twist is multiplied by 2.5 and used as the
                // upper-arm yaw in Render.
                _rawRightArmYPR.Y = value;
                _rightArmYPR.Y = (value * 2.5f);
            }
        }
        public float armRightLift
        {
            get { return _rawRightArmYPR.X; }
            set 
            {
                // Lift becomes the upper-arm pitch; 0.5 gives 0.75 rad.
                _rawRightArmYPR.X = value;
                _rightArmYPR.X = (value * 1.5f);
            }
        }
        public float armRightElbow
        {
            get { return _rawRightArmYPR.Z; }
            set 
            {
                // Elbow becomes the lower-arm yaw, which Render negates.
                _rawRightArmYPR.Z = value;
                _rightArmYPR.Z = (value * 1.2f);
            }
        }
        public float armRightHand
        {
            // No raw value is kept here, so the getter undoes the scaling to return the input.
            get { return _rightHand / 1.2f; }
            set { _rightHand = (value * 1.2f); }
        }
        //Arm Left
        public float armLeftTwist
        {
            get { return _rawLeftArmYPR.Y; }
            set 
            {
                // Same scaling as the right arm; Render negates the left twist, because the left
                // arm is built by mirroring the right-arm geometry.
                _rawLeftArmYPR.Y = value;
                _leftArmYPR.Y = (value * 2.5f);
            }
        }
        public float armLeftLift
        {
            get { return _rawLeftArmYPR.X; }
            set 
            {
                // Lift is scaled by 1.5 with no range check, as on the right arm.
                _rawLeftArmYPR.X = value;
                _leftArmYPR.X = (value * 1.5f); 
            }
        }
        public float armLeftElbow
        {
            get { return _rawLeftArmYPR.Z; }
            set 
            {
                // Elbow is scaled by 1.2 and, as on the right arm, negated in Render.
                _rawLeftArmYPR.Z = value;
                _leftArmYPR.Z = (value * 1.2f);
            }
        }
        public float armLeftHand
        {
            // Like the right hand, the getter undoes the 1.2 factor: setting 0.5 stores 0.6 and
            // reads back 0.5, up to float rounding.
            get { return _leftHand / 1.2f; }
            set { _leftHand = (value * 1.2f); }
        }


        public void Dispose()
        {
            // This call only sets _disposed; the meshes are released by the lines after it.
            Dispose(true);
            //As this object is now disposed, remove it from the
            //finalization queue, so the finalizer won't need to run
            GC.SuppressFinalize(this);
            // Releases the six meshes. The eye mesh may be a newer instance than the one made at
            // construction, because the eyeColor setter replaces it.
            _meshBody.Dispose();
            _meshSkull.Dispose();
            _meshArmUpper.Dispose();
            _meshArmLower.Dispose();
            _meshHand.Dispose();
            _meshEye.Dispose();
        }

        /// <summary>
        /// Only marks the object as disposed; neither branch releases anything, so mesh cleanup
        /// lives in the public Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                }
            }
            this._disposed = true;
        }

        /// <summary>
        /// Reaches only Dispose(bool), so a skeleton that is never disposed explicitly keeps its
        /// meshes until the library frees them.
        /// </summary>
        ~unitSkeleton()
        {
            //pass false as the param, signifying we 
            //want to clean up unmanaged resources
            //we do not need to clean managed resources, 
            //the garbage collector will handle that for us
            Dispose(false);
        }

        /// <summary>
        /// Matrices are multiplied in row-vector order, so each product applies left to right:
        /// local scale and rotation first, then placement in the parent's space.
        /// </summary>
        public void Render()
        {
            //-------------------render main body + skull----------

            //draw skull
            //only static direction for body (esp. for jaw)

            for (int i = 0; i < this._meshSkullMaterials.Length; i++)
            {
                // Skull subsets 0 and 1 take the extra jaw pitch, and subsets from 2 on use only
                // the skull angles, so opening the jaw tilts only those two subsets.
                if (i >= 2)
                    {
                        _device.Transform.World = Matrix.Scaling(_scale, _scale, _scale) *
                                                  Matrix.RotationYawPitchRoll(_skullYPR.X, _skullYPR.Y, _skullYPR.Z) *
                                                  Matrix.Translation(_position);
                    }
                    else
                    {
                        // Jaw pitch is added to the skull pitch; with skull pitch 0.2 and JawPitch
                        // 0.3, these subsets render at pitch 0.5 while the rest stay at 0.2.
                        _device.Transform.World = Matrix.Scaling(_scale, _scale, _scale) *
                                                  Matrix.RotationYawPitchRoll(_skullYPR.X, _skullYPR.Y + jawPosition, _skullYPR.Z) *
                                                  Matrix.Translation(_position);
                    }
                    _device.Material = this._meshSkullMaterials[i];
                    _device.SetTexture(0, this._meshSkullTextures[i]);
                    _meshSkull.DrawSubset(i);

            }

            //-----RIGHT EYE-----
            //draw eyes
            Matrix EyeMatrix = Matrix.RotationYawPitchRoll(_eyesYPR.X, _eyesYPR.Y, _eyesYPR.Z) *
                               Matrix.Translation(-0.25f, 0.34f, -0.54f);
            // The eye turns about its own origin, is offset to (-0.25, 0.34, -0.54) in skull
            // space, then takes the skull's scale, rotation and position, so it follows every head
            // movement.
            _device.Transform.World = EyeMatrix * Matrix.Scaling(_scale, _scale, _scale) *
                                      Matrix.RotationYawPitchRoll(_skullYPR.X, _skullYPR.Y, _skullYPR.Z) *
                                      Matrix.Translation(_position);
            for (int i = 0; i < this._meshEyeMaterials.Length; i++)
            {
                _device.Material = this._meshEyeMaterials[i];
                _device.SetTexture(0, _meshEyeTextures[i]);
                _meshEye.DrawSubset(i);
            }
            //-----LEFT EYE-----
            EyeMatrix = Matrix.RotationYawPitchRoll(_eyesYPR.X, _eyesYPR.Y, _eyesYPR.Z) *
                        Matrix.Translation(0.25f, 0.34f, -0.54f);
            // Same mesh and materials as the right eye, mirrored only by the positive X offset;
            // both eyes share the same eye angles.
            _device.Transform.World = EyeMatrix * Matrix.Scaling(_scale, _scale, _scale) *
                                      Matrix.RotationYawPitchRoll(_skullYPR.X, _skullYPR.Y, _skullYPR.Z) *
                                      Matrix.Translation(_position);
            for (int i = 0; i < this._meshEyeMaterials.Length; i++)
            {
                _device.Material = this._meshEyeMaterials[i];
                _device.SetTexture(0, _meshEyeTextures[i]);
                _meshEye.DrawSubset(i);
            }

            // Body and arms are skipped entirely without a body, leaving a floating skull with
            // eyes.
            if (this._hasBody)
            {
                //draw body
                Matrix BodyMatrix;
                // The body uses only the static yaw, so head Yaw, Pitch and Roll and the static
                // pitch and roll never tilt it.
                BodyMatrix = Matrix.Scaling(_scale, _scale, _scale) *
                             Matrix.RotationYawPitchRoll(_staticYPR.X, 0, 0) *
                             Matrix.Translation(_position);
                _device.Transform.World = BodyMatrix;
                for (int i = 0; i < this._meshBodyMaterials.Length; i++)
                {
                    _device.Material = this._meshBodyMaterials[i];
                    _device.SetTexture(0, this._meshBodyTextures[i]);
                    this._meshBody.DrawSubset(i);
                }
                 
                //-------------------render right arm-----------------

                //draw main arm right
                Matrix ArmUpperMatrix = Matrix.Scaling(_scale, _scale, _scale) *
                                        Matrix.RotationYawPitchRoll(_rightArmYPR.Y*(1), _rightArmYPR.X, 1.4f) *
                                        Matrix.Translation(-1.14f, -1.3f, -0.1f);
                //draw adjust arm right
                _device.Transform.World = ArmUpperMatrix * BodyMatrix;
                // Upper arm: yaw from twist, pitch from lift and a fixed 1.4 rad roll, placed at
                // the right shoulder offset and then carried by the body matrix.
                _device.Material = this._meshArmUpperMaterials[0];
                _device.SetTexture(0, this._meshArmUpperTextures[0]);
                this._meshArmUpper.DrawSubset(0);
                
                //-------------------render right arm-----------------

                //draw main arm
                Matrix ArmLowerMatrix = Matrix.Scaling(_scale, _scale, _scale) *
                                        Matrix.RotationYawPitchRoll(_rightArmYPR.Z*(-1), 0, 0) *
                                        Matrix.Translation(-1.96f, -0.1f, 0f);
                //adjust arm lower
                
                _device.Transform.World = ArmLowerMatrix * ArmUpperMatrix * BodyMatrix;
                // The lower arm is offset (-1.96, -0.1, 0) along the upper arm and hinges on yaw;
                // elbow is negated, so a positive armRightElbow turns by a negative yaw.
                _device.Material = this._meshArmLowerMaterials[0];
                _device.SetTexture(0, this._meshArmLowerTextures[0]);
                this._meshArmLower.DrawSubset(0);
                
                //draw mesh hand
                Matrix HandMatrix = Matrix.Scaling(_scale, _scale, _scale) *
                                    Matrix.RotationYawPitchRoll(0, _rightHand, 0) *
                                    Matrix.Translation(-1.95f, -0.42f, -0.25f);
                // The hand sits at the end of the full chain (hand, lower arm, upper arm, body),
                // so moving any parent moves it too.
                _device.Transform.World = HandMatrix * ArmLowerMatrix * ArmUpperMatrix * BodyMatrix;
                _device.Material = this._meshHandMaterials[0];
                _device.SetTexture(0, _meshHandTextures[0]);
                this._meshHand.DrawSubset(0);

                //-------------------render left arm-----------------

                //draw adjust arm left
                ArmUpperMatrix = Matrix.Scaling(_scale*(-1), _scale, _scale) *
                                 Matrix.RotationYawPitchRoll(_leftArmYPR.Y*(-1), _leftArmYPR.X, -1.4f) *
                                 Matrix.Translation(1.14f, -1.3f, -0.1f);
                //draw adjust arm left
                _device.Transform.World = ArmUpperMatrix * BodyMatrix;
                // Negative X scale mirrors the upper-arm mesh to the left side; twist and fixed
                // roll flip sign and the shoulder offset becomes +1.14 to match.
                _device.Material = this._meshArmUpperMaterials[0];
                _device.SetTexture(0, this._meshArmUpperTextures[0]);
                this._meshArmUpper.DrawSubset(0);

                //-------------------render left arm-----------------

                //draw main arm
                ArmLowerMatrix = Matrix.Scaling(_scale, _scale, _scale) *
                                 Matrix.RotationYawPitchRoll(_leftArmYPR.Z*(-1), 0, 0) *
                                 Matrix.Translation(-1.96f, -0.1f, 0f);
                //draw adjust arm left
                
                _device.Transform.World = ArmLowerMatrix * ArmUpperMatrix * BodyMatrix;
                // The lower-arm matrix has the same form as on the right; the mirroring comes from
                // the left upper-arm matrix it is multiplied with.
                _device.Material = this._meshArmLowerMaterials[0];
                _device.SetTexture(0, this._meshArmLowerTextures[0]);
                this._meshArmLower.DrawSubset(0);

                //draw mesh hand
                HandMatrix = Matrix.Scaling(_scale, _scale, _scale) *
                             Matrix.RotationYawPitchRoll(0, _leftHand, 0) *
                             Matrix.Translation(-1.95f, -0.42f, -0.25f);
                // The hand uses the same local matrix as on the right and inherits the left-side
                // mirroring through the chain.
                _device.Transform.World = HandMatrix * ArmLowerMatrix * ArmUpperMatrix * BodyMatrix;
                _device.Material = this._meshHandMaterials[0];
                _device.SetTexture(0, this._meshHandTextures[0]);
                this._meshHand.DrawSubset(0);
            }

        }

       
        /// <summary>
        /// Every loader follows the same steps: read the embedded .x stream, load it into the
        /// managed pool, clean it, add normals if missing, then copy and recolour its materials.
        /// </summary>
        private void LoadSkullMesh()
        {
            ExtendedMaterial[] materials = null;
            Mesh skullMeshWithNormals = null;
            //Mesh Loading
            Stream meshStream = _functions.GetEmbeddedFile("VirtualHaunt", "resource.skeleton_skull_quad.x");

            // FromStream returns both the adjacency, stored in the shared _adj, and the file's
            // materials, which the colour loop below uses.
            _meshSkull = Mesh.FromStream(meshStream, MeshFlags.Managed, _device, out _adj, out materials);

                //Clean up mesh, append _adj
            Mesh loadedMesh = _meshSkull;
            // Clean returns a new mesh, so the loaded one is held in loadedMesh and disposed right
            // after, leaving only the cleaned mesh in the field.
            _meshSkull = Mesh.Clean(CleanType.BackFacing, _meshSkull, _adj, _adj);
            loadedMesh.Dispose();
                //mesh adjustments for shading and texturing
            if ((_meshSkull.VertexFormat & VertexFormats.Normal) != VertexFormats.Normal)
            {
                Console.WriteLine("Normal mesh created");
                // Normals are needed for lit shading; when the file has none, the mesh is cloned
                // with a normal slot, normals are computed, and the normal-less copy is disposed.
                skullMeshWithNormals = _meshSkull.Clone(MeshFlags.Managed, _meshSkull.VertexFormat | VertexFormats.Normal, _device);
                skullMeshWithNormals.ComputeNormals();
                _meshSkull.Dispose();
                _meshSkull = skullMeshWithNormals;
            }
                


            Console.WriteLine("Skull: " + _meshSkull.NumberVertices.ToString() + " " + _meshSkull.NumberFaces.ToString());

            // Without materials both arrays stay null, and Render, which reads their Length,
            // cannot draw the skull.
            if ((materials != null) && (materials.Length > 0))
            {
                _meshSkullTextures = new Texture[materials.Length];
                _meshSkullMaterials = new Material[materials.Length];

                //  Extract materials and create textures
                for (int i = 0; i < materials.Length; i++)
                {
                    _meshSkullMaterials[i] = materials[i].Material3D;
                    // Subsets 1 and 2 get Bisque and every other subset AntiqueWhite; with four
                    // materials, 0 and 3 are AntiqueWhite and 1 and 2 are Bisque.
                    if ((i == 1) | (i == 2))
                    {
                        _meshSkullMaterials[i].Diffuse = System.Drawing.Color.Bisque;
                    }
                    else
                    {
                        _meshSkullMaterials[i].Diffuse = System.Drawing.Color.AntiqueWhite;
                    }
                        
                }
            }
            
        }

        private void LoadBodyMesh()
        {
            ExtendedMaterial[] materials = null;
            Mesh meshWithNormals = null;
            Stream meshStream = _functions.GetEmbeddedFile("VirtualHaunt", "resource.skeleton_body_quad.x");

            // Same load, clean and normal steps as the skull, overwriting _adj with this mesh's
            // adjacency.
            _meshBody = Mesh.FromStream(meshStream,
                                   MeshFlags.Managed, _device, out _adj, out materials);
            //Clean up mesh, append _adj
            Mesh loadedMesh = _meshBody;
            _meshBody = Mesh.Clean(CleanType.BackFacing, _meshBody, _adj, _adj);
            loadedMesh.Dispose();
            //mesh adjustments for shading and texturing
            if ((_meshBody.VertexFormat & VertexFormats.Normal) != VertexFormats.Normal)
            {
                Console.WriteLine("Normal mesh created");
                meshWithNormals = _meshBody.Clone(MeshFlags.Managed, _meshBody.VertexFormat | VertexFormats.Normal, _device);
                meshWithNormals.ComputeNormals();
                _meshBody.Dispose();
                _meshBody = meshWithNormals;
            }

            Console.WriteLine("Body: " + _meshBody.NumberVertices.ToString());

            if ((materials != null) && (materials.Length > 0))
            {
                _meshBodyTextures = new Texture[materials.Length];
                _meshBodyMaterials = new Material[materials.Length];

                //  Extract materials and create textures
                for (int i = 0; i < materials.Length; i++)
                {
                    _meshBodyMaterials[i] = materials[i].Material3D;
                    // Every body material becomes Bisque, replacing the diffuse colour from the
                    // file.
                    _meshBodyMaterials[i].Diffuse = System.Drawing.Color.Bisque;
                }
            }
        }

        private void LoadArmUpperMesh()
        {
            ExtendedMaterial[] materials = null;
            Mesh meshWithNormals = null;

            Stream meshStream = _functions.GetEmbeddedFile("VirtualHaunt", "resource.skeleton_arm_upper_quad.x");

            // Same load pattern; one upper-arm mesh serves both arms.
            _meshArmUpper = Mesh.FromStream(meshStream,
                                   MeshFlags.Managed, _device, out _adj, out materials);
            //Clean up mesh, append _adj
            Mesh loadedMesh = _meshArmUpper;
            _meshArmUpper = Mesh.Clean(CleanType.BackFacing, _meshArmUpper, _adj, _adj);
            loadedMesh.Dispose();
            //mesh adjustments for shading and texturing
            if ((_meshArmUpper.VertexFormat & VertexFormats.Normal) != VertexFormats.Normal)
            {
                Console.WriteLine("Normal mesh created");
                meshWithNormals = _meshArmUpper.Clone(MeshFlags.Managed, _meshArmUpper.VertexFormat | VertexFormats.Normal, _device);
                meshWithNormals.ComputeNormals();
                _meshArmUpper.Dispose();
                _meshArmUpper = meshWithNormals;
            }
            Console.WriteLine("ArmUpper: " + _meshArmUpper.NumberVertices.ToString());

            if ((materials != null) && (materials.Length > 0))
            {
                _meshArmUpperTextures = new Texture[materials.Length];
                _meshArmUpperMaterials = new Material[materials.Length];

                //  Extract materials and create textures
                for (int i = 0; i < materials.Length; i++)
                {
                    _meshArmUpperMaterials[i] = materials[i].Material3D;
                    // All upper-arm materials are recoloured, although Render draws only subset 0.
                    _meshArmUpperMaterials[i].Diffuse = System.Drawing.Color.Bisque;
                }
            }

        }

        private void LoadArmLowerMesh()
        {
            ExtendedMaterial[] materials = null;
            Mesh meshWithNormals = null;

            Stream meshStream = _functions.GetEmbeddedFile("VirtualHaunt", "resource.skeleton_arm_lower_quad.x");

            // Same load pattern; one lower-arm mesh serves both arms.
            _meshArmLower = Mesh.FromStream(meshStream,
                                            MeshFlags.Managed, _device, out _adj, out materials);
            //Clean up mesh, append _adj
            Mesh loadedMesh = _meshArmLower;
            _meshArmLower = Mesh.Clean(CleanType.BackFacing, _meshArmLower, _adj, _adj);
            loadedMesh.Dispose();
            //mesh adjustments for shading and texturing
            if ((_meshArmLower.VertexFormat & VertexFormats.Normal) != VertexFormats.Normal)
            {
                Console.WriteLine("Normal mesh created");
                meshWithNormals = _meshArmLower.Clone(MeshFlags.Managed, _meshArmLower.VertexFormat | VertexFormats.Normal, _device);
                meshWithNormals.ComputeNormals();
                _meshArmLower.Dispose();
                _meshArmLower = meshWithNormals;
            }
            Console.WriteLine("Arm Lower: " + _meshArmLower.NumberVertices.ToString());

            if ((materials != null) && (materials.Length > 0))
            {
                _meshArmLowerTextures = new Texture[materials.Length];
                _meshArmLowerMaterials = new Material[materials.Length];

                //  Extract materials and create textures
                for (int i = 0; i < materials.Length; i++)
                {
                    _meshArmLowerMaterials[i] = materials[i].Material3D;
                    // Recoloured to Bisque like the other bone parts; only subset 0 is drawn.
                    _meshArmLowerMaterials[i].Diffuse = System.Drawing.Color.Bisque;
                }
            }
        }

        private void LoadHandMesh()
        {
            ExtendedMaterial[] materials = null;
            Mesh meshWithNormals = null;
            Stream meshStream = _functions.GetEmbeddedFile("VirtualHaunt", "resource.skeleton_hand_quad.x");

            // Same load pattern; one hand mesh serves both hands.
            _meshHand = Mesh.FromStream(meshStream,
                                            MeshFlags.Managed, _device, out _adj, out materials);
            //Clean up mesh, append _adj
            Mesh loadedMesh = _meshHand;
            _meshHand = Mesh.Clean(CleanType.BackFacing, _meshHand, _adj, _adj);
            loadedMesh.Dispose();
            //mesh adjustments for shading and texturing
            if ((_meshHand.VertexFormat & VertexFormats.Normal) != VertexFormats.Normal)
            {
                Console.WriteLine("Normal mesh created");
                meshWithNormals = _meshHand.Clone(MeshFlags.Managed, _meshHand.VertexFormat | VertexFormats.Normal, _device);
                meshWithNormals.ComputeNormals();
                _meshHand.Dispose();
                _meshHand = meshWithNormals;
            }
            Console.WriteLine("Hand: " + _meshHand.NumberVertices.ToString());

            if ((materials != null) && (materials.Length > 0))
            {
                _meshHandTextures = new Texture[materials.Length];
                _meshHandMaterials = new Material[materials.Length];

                //  Extract materials and create textures
                for (int i = 0; i < materials.Length; i++)
                {
                    _meshHandMaterials[i] = materials[i].Material3D;
                    // Hands share the Bisque bone colour; only subset 0 is drawn.
                    _meshHandMaterials[i].Diffuse = System.Drawing.Color.Bisque;
	            }
            }
        }

        private void LoadEyeMesh()
        {
            ExtendedMaterial[] materials = null;
            Mesh meshWithNormals = null;

            Stream meshStream = _functions.GetEmbeddedFile("VirtualHaunt", "resource.skeleton_eye.x");

            // Called again by the eyeColor setter after it disposes the old eye mesh, so it also
            // rebuilds the eye material array.
            _meshEye = Mesh.FromStream(meshStream,
                                            MeshFlags.Managed, _device, out _adj, out materials);
            //Clean up mesh, append _adj
            Mesh loadedMesh = _meshEye;
            _meshEye = Mesh.Clean(CleanType.BackFacing, _meshEye, _adj, _adj);
            loadedMesh.Dispose();
            //mesh adjustments for shading and texturing
            if ((_meshEye.VertexFormat & VertexFormats.Normal) != VertexFormats.Normal)
            {
                Console.WriteLine("Normal mesh created");
                meshWithNormals = _meshEye.Clone(MeshFlags.Managed, _meshEye.VertexFormat | VertexFormats.Normal, _device);
                meshWithNormals.ComputeNormals();
                _meshEye.Dispose();
                _meshEye = meshWithNormals;
            }
            Console.WriteLine("Eye: " + _meshEye.NumberVertices.ToString());

            if ((materials != null) && (materials.Length > 0))
            {
                _meshEyeTextures = new Texture[materials.Length];
                _meshEyeMaterials = new Material[materials.Length];

                //  Extract materials and create textures
                for (int i = 0; i < materials.Length; i++)
                {
                    _meshEyeMaterials[i] = materials[i].Material3D;
                    // Only material 2 takes the eye colour and the rest keep the file's diffuse
                    // values, so a colour change shows only if the file has at least three
                    // materials.
                    if (i == 2)
                    {
                        _meshEyeMaterials[i].Diffuse = this._eyeColor;
                    }
                }
            }
        }
    }
}
