/*
 * Replaces an object with flying shards when a Trigger fires. In Awake it cuts up to _shardCount
 * triangles from the object's mesh and builds a hidden child per triangle, each with a renderer, a
 * collider, a rigidbody and ShardAutoDespawn, and it keeps their rigidbodies. When the trigger
 * fires, ApplyShatter runs once: it plays a randomized sound, hides the original renderer and
 * collider, activates the shards and pushes them with an explosion impulse and a random spin
 * centred on the object's position.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class ShatterEffect : MonoBehaviour
{
    [SerializeField]
    private Trigger _shatterTrigger;

    [Header("Glass")]
    [SerializeField]
    private int _shardCount = 10;

    [SerializeField]
    private float _shardSize = 1f;

    [SerializeField]
    private float _explosionForce = 300f;

    [SerializeField]
    private float _explosionRadius = 3f;

    [Header("Audio")]
    [SerializeField]
    private AudioClip _shatterClip;

    [SerializeField]
    private AudioSource _audioSource;

    private Renderer _renderer;
    private Collider _collider;
    private bool _isShattered;
    /// <summary>
    /// The rigidbodies also serve as the list of shards, and each shard's GameObject is reached
    /// through them.
    /// </summary>
    private readonly List<Rigidbody> _shardRigidbodies = new();

    private void Awake()
    {
        _renderer = GetComponent<Renderer>();
        _collider = GetComponent<Collider>();
        CreateShardObjects();
        // AddComponent on an active shard starts its despawn coroutine at once. Deactivating the
        // shards stops those coroutines, so the lifetime counts from the shatter, when activation
        // starts them again.
        SetShardsActive(false);
    }

    private void OnEnable()
    {
        if (_shatterTrigger != null)
        {
            _shatterTrigger.Triggered += HandleShatterTriggered;
        }
    }

    private void OnDisable()
    {
        if (_shatterTrigger != null)
        {
            _shatterTrigger.Triggered -= HandleShatterTriggered;
        }
    }

    private void HandleShatterTriggered()
    {
        ApplyShatter(transform.position);
    }

    private void ApplyShatter(Vector3 hitPoint)
    {
        // The flag makes the shatter happen once, even if the trigger fires again.
        if (_isShattered)
        {
            return;
        }

        _isShattered = true;

        if (_audioSource != null && _shatterClip != null)
        {
            // The random pitch and volume stay on the AudioSource after this sound.
            _audioSource.pitch = Random.Range(0.9f, 1.1f);
            _audioSource.volume = Random.Range(0.3f, 0.5f);
            _audioSource.PlayOneShot(_shatterClip);
        }

        if (_renderer != null)
        {
            _renderer.enabled = false;
        }

        if (_collider != null)
        {
            _collider.enabled = false;
        }

        SetShardsActive(true);

        foreach (Rigidbody shardRigidbody in _shardRigidbodies)
        {
            // Velocities are zeroed so each shard starts from rest before the impulse.
            shardRigidbody.linearVelocity = Vector3.zero;
            shardRigidbody.angularVelocity = Vector3.zero;
            // The 0.2 upwards modifier shifts the explosion's apparent centre, so shards are
            // lifted slightly as they are pushed away.
            shardRigidbody.AddExplosionForce(_explosionForce, hitPoint, _explosionRadius, 0.2f, ForceMode.Impulse);
            // Torque scales with _explosionForce, so the default 300 gives a random impulse torque
            // of up to 300 in size.
            shardRigidbody.AddTorque(Random.insideUnitSphere * _explosionForce, ForceMode.Impulse);
        }
    }

    private void CreateShardObjects()
    {
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        if (meshFilter == null || meshFilter.sharedMesh == null)
        {
            return;
        }

        Mesh sourceMesh = meshFilter.sharedMesh;
        Material sourceMaterial = _renderer != null ? _renderer.sharedMaterial : null;
        var shardCounter = 0;

        foreach (Mesh shardMesh in CreateShardMeshes(sourceMesh, _shardSize, _shardCount))
        {
            GameObject shardObject = new GameObject($"Shard ({shardCounter++})");
            // After parenting, the localPosition set below is measured from the original object.
            shardObject.transform.SetParent(transform);

            MeshRenderer shardRenderer = shardObject.AddComponent<MeshRenderer>();
            shardRenderer.material = sourceMaterial;

            MeshFilter shardMeshFilter = shardObject.AddComponent<MeshFilter>();
            shardMeshFilter.mesh = shardMesh;

            shardObject.AddComponent<ShardAutoDespawn>();

            BoxCollider shardCollider = shardObject.AddComponent<BoxCollider>();
            // A BoxCollider added next to a MeshFilter fits the mesh bounds, and a flat triangle
            // can have zero size along an axis. Each side is raised to at least 0.05.
            shardCollider.size = new Vector3(
                Mathf.Max(shardCollider.size.x, 0.05f),
                Mathf.Max(shardCollider.size.y, 0.05f),
                Mathf.Max(shardCollider.size.z, 0.05f));

            // This random offset is added to the triangle's own vertex positions and scatters
            // shards within ±0.5 in x and z and 0 to 0.5 in y.
            shardObject.transform.localPosition = new Vector3(
                 Random.Range(-0.5f, 0.5f),
                 Random.Range(0, 0.5f),
                 Random.Range(-0.5f, 0.5f));

            Rigidbody shardRigidbody = shardObject.AddComponent<Rigidbody>();
            _shardRigidbodies.Add(shardRigidbody);
        }
    }

    private void SetShardsActive(bool active)
    {
        foreach (Rigidbody shardRigidbody in _shardRigidbodies)
        {
            shardRigidbody.gameObject.SetActive(active);
        }
    }

    private static IEnumerable<Mesh> CreateShardMeshes(Mesh mesh, float shardSize, int shardCount)
    {
        // Vertex data can only be read when the mesh is readable; otherwise no shards are
        // produced.
        if (!mesh.isReadable)
        {
            Debug.LogError($"{mesh.name} is not readable. Enable Read/Write in import settings.");
            yield break;
        }

        Vector3[] vertices = mesh.vertices;
        Vector3[] normals = mesh.normals;
        Vector2[] uvs = mesh.uv;
        var currentShardCount = 0;
        var newVerts = new Vector3[3];
        var newNormals = new Vector3[3];
        var newUvs = new Vector2[3];
        // The triangle is listed in both windings, 0-1-2 and 2-1-0, so a shard shows from either
        // side.
        var newIndices = new[] { 0, 1, 2, 2, 1, 0 };

        // Both loops stop once shardCount triangles have been yielded. A 12-triangle mesh with
        // shardCount 10 yields its first 10 triangles, and a mesh with fewer triangles yields all
        // of them.
        for (var submeshIndex = 0; submeshIndex < mesh.subMeshCount && currentShardCount < shardCount; submeshIndex++)
        {
            int[] indices = mesh.GetTriangles(submeshIndex);

            for (var i = 0; i < indices.Length && currentShardCount < shardCount; i += 3)
            {
                for (var j = 0; j < 3; j++)
                {
                    var index = indices[i + j];
                    // Vertices are scaled about the mesh origin, so a shardSize of 0.5 halves the
                    // triangle and moves it halfway toward the origin.
                    newVerts[j] = vertices[index] * shardSize;
                    // Missing normals fall back to up, and missing UVs fall back to zero.
                    newNormals[j] = normals.Length > index ? normals[index] : Vector3.up;
                    newUvs[j] = uvs.Length > index ? uvs[index] : Vector2.zero;
                }

                var triangleMesh = new Mesh
                {
                    vertices = newVerts,
                    normals = newNormals,
                    uv = newUvs,
                    triangles = newIndices
                };

                triangleMesh.RecalculateBounds();
                yield return triangleMesh;

                currentShardCount++;
            }
        }
    }
}
