/*
 * Adds a typed scene model to the base layer, set by subclasses.
 */
using UnityEngine;

namespace TELSALIA.Process
{
    public class SceneLayer<TModel> : SceneLayerBase where TModel : SceneModel
    {
        TModel _model;
        public TModel Model { get { return _model; } protected set { _model = value; } }
    }
}
