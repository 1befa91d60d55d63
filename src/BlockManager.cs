using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BlockManager : MonoBehaviour {
    private const int MaxTraceDepth = 2;

    public GameObject blockPrefab;

    public bool bLoaded;
    public MapData mapData;
    public Block[,] blockList;

    private GameObject blockRoot;

    public Vector2 blockSize;
    public Vector2 blockDepth;
    public Vector2 gapSize;
    public string startupMapPath;
    public bool bInputEnable;
    public Vector2 offset;
    public Vector2 blockMapSize;
    public Block curSelBlock;
    public SelectBlockDelegate OnSelectBlockCallback;
    public MatchPairDelegate OnMatchPairCallback;
    public PatternContainer patternContainer;

    public bool bEnablePattern = true;

    public int MapHCount
    {
        get { return mapData != null? mapData.HCount : 0; }
    }
    public int MapVCount
    {
        get { return mapData != null ? mapData.VCount : 0; }
    }
    public int MapHDepth
    {
        get { return mapData != null ? mapData.VCount : 0; }
    }

    void Awake() {
        blockRoot = new GameObject("Root");
        blockRoot.transform.parent = transform;

        bInputEnable = false;

        if (patternContainer == null && bEnablePattern)
        {
            int index = PlayerPrefs.GetInt("PatternIndex", 1);
            if (index == Global.RandomPatternIndex)
            {
                index = Random.Range(0, Global.NumPatterns);
            }

            patternContainer = (Resources.Load("BlockPatternContainer/Pattern" + index.ToString("00")) as GameObject).GetComponent<PatternContainer>();
        }
    }

    public void Load(Global.Theme theme, Object mapObject)
    {
        Debug.Log(mapObject != null ? mapObject.name : "null");

        if(mapObject != null)
        {
            TextAsset btxt = Resources.Load("Blocks/" + theme.ToString() + "/" + mapObject.name) as TextAsset;
            System.IO.Stream stream = new System.IO.MemoryStream(btxt.bytes);
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter
                = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            MapData mapData = formatter.Deserialize(stream) as MapData;

            UpdateBlockInfo(mapData);

            bLoaded = true;
        }
    }

    public void Load(string path)
    {
        Debug.Log(path);

        if (path.Length > 0)
        {
            TextAsset btxt = Resources.Load(path) as TextAsset;
            System.IO.Stream stream = new System.IO.MemoryStream(btxt.bytes);
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter
                = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            MapData mapData = formatter.Deserialize(stream) as MapData;

            UpdateBlockInfo(mapData);

            bLoaded = true;
        }
    }

    public void Load(MapData mapData)
    {
        UpdateBlockInfo(mapData);
        bLoaded = true;
    }

    void UpdateBlockInfo(MapData _mapData)
    {
        mapData = _mapData;
        int vCount = mapData.VCount;
        int hCount = mapData.HCount;

        int numValidBlocks = mapData.mapBlocks.Cast<int>().Where(T => T != -1).Count();
        int numNormalBlocks = mapData.mapBlocks.Cast<int>().Where(T => T == 0).Count();

        if(numNormalBlocks % 2 != 0)
        {
            bool bBreak = false;
            for (int v = 0; v < vCount; v++)
            {
                for (int h = 0; h < hCount; h++)
                {
                    if(mapData.mapBlocks[v, h] == 1)
                    {
                        mapData.mapBlocks[v, h] = 0;
                        bBreak = true;
                        break;
                    }
                }

                if (bBreak)
                {
                    break;
                }
            }
        }

        blockSize = blockPrefab.GetComponent<Block>().size;
        blockDepth = blockPrefab.GetComponent<Block>().depth;
        blockMapSize
            = new Vector2(hCount * (blockSize.x + gapSize.x - blockDepth.x),
                          vCount * (blockSize.y + gapSize.y - blockDepth.y));

        offset = blockMapSize * 0.5f;
        offset.x *= -1;

        blockList = new Block[vCount, hCount];

        for(int v = 0; v < vCount; v++)
        {
            for (int h = 0; h < hCount; h++)
            {
                GameObject gb = Instantiate(blockPrefab) as GameObject;
                gb.transform.position =
                    new Vector3((h * (blockSize.x + gapSize.x - blockDepth.x)) + (blockSize.x * 0.5f),
                                (v * -(blockSize.y + gapSize.y - blockDepth.y)) - (blockSize.y * 0.5f),
                                0.0f);
                gb.transform.parent = blockRoot.transform;

                Block block = gb.GetComponent<Block>();
                block.blockManager = this;
                block.SortingOrder = ((hCount - h) * 1000) - (vCount - v) * 100;
                block.originPosition = gb.transform.position;
                block.offset = offset;
                block.h = h;
                block.v = v;
                block.UpdateTransform();

                blockList[v, h] = block;

                gb.SetActive(true);

                int blockIndex = mapData.mapBlocks[v, h];

                if (blockIndex > -1)
                {
                    block.IsEmpty = false;
                    block.Type = (Global.BlockType)blockIndex;
                    block.Index = 0;
                }
                else
                {
                    block.IsEmpty = true;
                }

                block.Show = false;
            }
        }

        mapArray = new int[vCount, hCount];
    }

    public delegate void MatchPairDelegate(Block block0, Block block1, List<PairIndex> pairPath, Vector3 touchPos, WaveEffectDelegage waveEffectCallback);
    public delegate void SelectBlockDelegate(Block block);
    public delegate void WaveEffectDelegage(Vector3 v0, Vector3 v1);

    private bool bGlobalWave;
    private float outTime;

    private void Start()
    {
        Load(startupMapPath);
    }

    private void Update()
    {
        if (!bLoaded)
        {
            return;
        }
         
#if UNITY_EDITOR || UNITY_STANDALONE
        if (bInputEnable && Input.GetMouseButtonDown(0))
        {
            Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            for (int v = MapVCount - 1; v >= 0; v--)
            {
                for (int h = 0; h < MapHCount; h++)
                {
                    Block block = blockList[v, h];
                    if (block)
                    {
                        if (block.IsEmpty || !block.IsNormal)
                        {
                            continue;
                        }

                        Rect rect = block.GetRect();
                        if (rect.Contains(mousePosition))
                        {
                            if (curSelBlock)
                            {
                                if (curSelBlock.Equals(block))
                                {
                                    break;
                                }

                                block.Selected = true;
                                curSelBlock.Selected = false;

                                if (IsPair(curSelBlock, block))
                                {
                                    OnSelectBlockCallback(block);
                                    curSelBlock.IsEmpty = true;
                                    block.IsEmpty = true;

                                    if (OnMatchPairCallback != null)
                                    {
                                        OnMatchPairCallback(curSelBlock, block, pairPathList, mousePosition,
                                                            (pos0, pos1) =>
                                                                {
                                                                    SetExplosion(pos0, 15.0f, 100.0f);
                                                                    SetExplosion(pos1, 15.0f, 100.0f);
                                                                });
                                    }

                                    curSelBlock = null;
                                }
                                else
                                {
                                    curSelBlock.OnShake(0.0f, 0.3f, 5.0f);
                                    SfxManager.Instance.SEsources[7].volume *= 2.0f;
                                    SfxManager.Instance.PlaySE(SfxSeType.MissSelection);
                                    curSelBlock = block;
                                }
                            }
                            else
                            {
                                SfxManager.Instance.PlaySE(SfxSeType.SelectBlock);
                                block.Selected = true;
                                curSelBlock = block;
                            }

                            break;
                        }
                    }
                }
            }
        }
#elif UNITY_ANDROID || UNITY_IOS
        if (bInputEnable)
        {
            bool isTouch = false;
            Vector3 touchPos = Vector3.zero;
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    isTouch = true;
                    touchPos = Camera.main.ScreenToWorldPoint(touch.position);
                }
            }

            if (isTouch || Input.GetMouseButtonDown(0))
            {
                for (int v = MapVCount - 1; v >= 0; v--)
                {
                    for (int h = 0; h < MapHCount; h++)
                    {
                        Block block = blockList[v, h];
                        if (block)
                        {
                            if (block.IsEmpty || !block.IsNormal)
                            {
                                continue;
                            }

                            Rect rect = block.GetRect();
                            if (rect.Contains(touchPos))
                            {
                                if (curSelBlock)
                                {
                                    if (curSelBlock.Equals(block))
                                    {
                                        break;
                                    }

                                    block.Selected = true;
                                    curSelBlock.Selected = false;

                                    if (IsPair(curSelBlock, block))
                                    {
                                        OnSelectBlockCallback(block);
                                        curSelBlock.IsEmpty = true;
                                        block.IsEmpty = true;

                                        if (OnMatchPairCallback != null)
                                        {
                                            OnMatchPairCallback(curSelBlock, block, pairPathList, touchPos,
                                                                (pos0, pos1) =>
                                                                    {
                                                                        SetExplosion(pos0, 15.0f, 100.0f);
                                                                        SetExplosion(pos1, 15.0f, 100.0f);
                                                                    });
                                        }

                                        curSelBlock = null;
                                    }
                                    else
                                    {
                                        curSelBlock.OnShake(0.0f, 0.3f, 5.0f);
                                        SfxManager.Instance.SEsources[7].volume *= 2.0f;
                                        SfxManager.Instance.PlaySE(SfxSeType.MissSelection);
                                        curSelBlock = block;
                                    }
                                }
                                else
                                {
                                    SfxManager.Instance.PlaySE(SfxSeType.SelectBlock);
                                    block.Selected = true;
                                    curSelBlock = block;
                                }

                                break;
                            }
                        }
                    }
                }
            }
        }
#endif

        for (int v = 0; v < MapVCount; v++)
        {
            for (int h = 0; h < MapHCount; h++)
            {
                Block block = blockList[v, h];
                if(block)
                {
                    block.offset = offset;
                }
            }
        }
    }

    public void SetZWave(Vector3 startPos, float range = 300.0f)
    {
        startPos.z = 0.0f;

        for (int v = 0; v < MapVCount; v++)
        {
            for (int h = 0; h < MapHCount; h++)
            {
                Block block = blockList[v, h];
                if (block == null)
                {
                    continue;
                }

                if (!block.IsEmpty && block.IsNormal)
                {
                    Vector3 pos = block.gameObject.transform.position;
                    pos.z = 0.0f;
                    float distance = Vector3.Distance(startPos, pos);
                    block.OnZWaveEffect(-6.0f * Mathf.Clamp(1.0f - (distance / 300.0f), 0.0f, 1.0f), 10, distance / 1800.0f, 2.0f);
                }
            }
        }
    }

    public void SetZWaveInfinity(Vector3 startPos, float force, int waveCount)
    {
        for (int v = 0; v < MapVCount; v++)
        {
            for (int h = 0; h < MapHCount; h++)
            {
                Block block = blockList[v, h];
                if (block == null)
                {
                    continue;
                }

                if (!block.IsEmpty)
                {
                    Vector3 pos = block.gameObject.transform.position;
                    pos.z = 0.0f;
                    float distance = Vector3.Distance(startPos, pos);
                    block.OnZWaveEffectInfinity(force, waveCount, distance / 250.0f);
                }
            }
        }
    }

    public void SetExplosion(Vector3 startPos, float force, float range)
    {
        for (int v = 0; v < MapVCount; v++)
        {
            for (int h = 0; h < MapHCount; h++)
            {
                Block block = blockList[v, h];

                if (block == null)
                {
                    continue;
                }

                if (!block.IsEmpty)
                {
                    Vector3 pos = block.gameObject.transform.position;
                    pos.z = 0.0f;
                    float distance = Vector3.Distance((Vector2)startPos, (Vector2)pos);
                    if (distance < range)
                    {
                        block.SetExplosion(0.7f, (((Vector2)startPos) - ((Vector2)pos)).normalized, (1.0f - (distance / range)) * force);
                    }
                }
            }
        }
    }

    public void SetGlobalHoriWave(float inTime, float count, float size)
    {
        bGlobalWave = false;
        StartCoroutine(_GlobalWave(inTime, count, new Vector3(size, 0.0f, 0.0f)));
    }

    public void SetGlobalVertWave(float inTime, float count, float size)
    {
        bGlobalWave = false;
        StartCoroutine(_GlobalWave(inTime, count, new Vector3(0.0f, size, 0.0f)));
    }

    public void StopGlobalWave(float _outTime = 1.0f)
    {
        bGlobalWave = false;
        outTime = _outTime;
    }

    IEnumerator _GlobalWave(float inTime, float count, Vector3 size)
    {
        yield return null;
        bGlobalWave = true;
        float curTime = 0.0f;

        float curInTime = 0.0f;
        float endInTime = inTime;

        Block block;
        float inFactor;
        while (bGlobalWave)
        {
            for(int v = 0; v < MapVCount; v++)
            {
                for (int h = 0; h < MapHCount; h++)
                {
                    block = blockList[v, h];
                    if(block != null)
                    {
                        if(!block.IsEmpty)
                        {
                            inFactor = Mathf.Min(1.0f, curInTime / endInTime);
                            if (size.x > 0.0f)
                            {
                                block.pivotOffset.x += size.x * Mathf.Sin(Mathf.PI * curTime + block.gameObject.transform.position.y / 180.0f) * inFactor;
                            }
                            else
                            {
                                block.pivotOffset.y += size.y * Mathf.Sin(Mathf.PI * curTime + block.gameObject.transform.position.x / 180.0f) * inFactor;
                            }
                        }
                    }
                }
            }

            curInTime += Time.smoothDeltaTime;
            curTime += Time.smoothDeltaTime * count;
            yield return null;
        }

        if(outTime > 0.0f)
        {
            float curOutTime = 0.0f;
            float endOutTime = outTime;

            while (curOutTime < endOutTime)
            {
                for (int v = 0; v < MapVCount; v++)
                {
                    for (int h = 0; h < MapHCount; h++)
                    {
                        block = blockList[v, h];
                        if (block != null)
                        {
                            if (!block.IsEmpty)
                            {
                                float outFactor = 1.0f - (curOutTime / endOutTime);
                                if (size.x > 0.0f)
                                {
                                    block.pivotOffset.x += size.x * Mathf.Sin(Mathf.PI * curTime + block.gameObject.transform.position.y / 180.0f) * outFactor;
                                }
                                else
                                {
                                    block.pivotOffset.y += size.y * Mathf.Sin(Mathf.PI * curTime + block.gameObject.transform.position.x / 180.0f) * outFactor;
                                }
                            }
                        }
                    }
                }

                curOutTime += Time.smoothDeltaTime;
                curTime += Time.smoothDeltaTime * count;
                yield return null;
            }
        }

        outTime = 0.0f;
    }

    void SpawnBlocks()
    {
        for (int v = 0; v < MapVCount; v++)
        {
            for (int h = 0; h < MapHCount; h++)
            {
                blockList[v, h].OnDropZEffect(0.0f, 0.0f, 1500.0f, -5000.0f, 0.7f, (v * MapHCount + h) * 0.03f);
            }
        }
    }

    public void Show(bool b)
    {
        for (int v = 0; v < MapVCount; v++)
        {
            for (int h = 0; h < MapHCount; h++)
            {
                var block = blockList[v, h];
                block.Show = b && !block.IsEmpty;
            }
        }
    }

    public List<Block> GetActiveBlocks()
    {
        return blockList.Cast<Block>().Where(T => T != null && !T.bRemoved && !T.IsEmpty && T.IsNormal).ToList();
    }

    public int GetNumActiveBlocks()
    {
        return blockList.Cast<Block>().Where(T => T != null && !T.bRemoved && !T.IsEmpty && T.IsNormal).Count();
    }

    public void Shuffle(bool bInit)
    {
        List<Block> blocks = GetActiveBlocks();
        int numBlocks = blocks.Count();
        int patternCount = 15;
        switch (mapData.difficulty)
        {
            case Global.MapDifficulty.Normal:
                patternCount = 14;
                break;
            case Global.MapDifficulty.Hard:
                patternCount = 20;
                break;
        }

        int[] indices = new int[numBlocks];

        if (bInit)
        {
            int[] shuffListForInit = new int[patternContainer.patterns.Length];
            for (int i = 0; i < shuffListForInit.Length; i++)
            {
                shuffListForInit[i] = i;
            }

            Global.Shuffle(shuffListForInit);
     
            for (int i = 0; i < numBlocks; i++)
            {
                indices[i] = shuffListForInit[(i / 2) % patternCount];
            }
        }
        else
        {
            for (int i = 0; i < blocks.Count(); i++)
            {
                indices[i] = blocks.ElementAt(i).Index;
            }
        }

        Global.Shuffle(indices);

        for (int i = 0; i < blocks.Count(); i++)
        {
            blocks.ElementAt(i).Index = indices[i];
        }

        curSelBlock = null;
    }
    
    public void FindPair(PairIndex pairIndex, bool bVertFirst, bool bPlusFirst, bool bFindAll)
    {
        int curH = pairIndex.h;
        int curV = pairIndex.v;
        int value = mapArray[curV, curH];
        int depth = 0;

        if (value == Block.InvalidIndex)
        {
            return;
        }

        foundPairList.Clear();
        pairPathList.Clear();

        if(bVertFirst)
        {
            if(bPlusFirst)
            {
                if(!FindPairVert(curH, Mathf.Min(curV + 1, MapVCount - 1), MapVCount - 1, value, depth, pairIndex, ref foundPairList, ref pairPathList, bFindAll)
                    || bFindAll)
                {
                    if (!FindPairVert(curH, Mathf.Max(curV - 1, 0), 0, value, depth, pairIndex, ref foundPairList, ref pairPathList, bFindAll)
                        || bFindAll)
                    {
                        if (!FindPairHori(Mathf.Max(curH - 1, 0), 0, curV, value, depth, pairIndex, ref foundPairList, ref pairPathList, bFindAll)
                            || bFindAll)
                        {
                            if (!FindPairHori(Mathf.Min(curH + 1, MapHCount - 1), MapHCount - 1, curV, value, depth, pairIndex, ref foundPairList, ref pairPathList, bFindAll)
                                || bFindAll)
                            {
                                return;
                            }
                        }
                    }
                }
            }
            else
            {
                if (!FindPairVert(curH, Mathf.Max(curV - 1, 0), 0, value, depth, pairIndex, ref foundPairList, ref pairPathList, bFindAll)
                    || bFindAll)
                {
                    if (!FindPairVert(curH, Mathf.Min(curV + 1, MapVCount - 1), MapVCount - 1, value, depth, pairIndex, ref foundPairList, ref pairPathList, bFindAll)
                        || bFindAll)
                    {
                        if (!FindPairHori(Mathf.Max(curH - 1, 0), 0, curV, value, depth, pairIndex, ref foundPairList, ref pairPathList, bFindAll)
                            || bFindAll)
                        {
                            if (!FindPairHori(Mathf.Min(curH + 1, MapHCount - 1), MapHCount - 1, curV, value, depth, pairIndex, ref foundPairList, ref pairPathList, bFindAll)
                                || bFindAll)
                            {
                                return;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            if(bPlusFirst)
            {
                if (!FindPairHori(Mathf.Max(curH - 1, 0), 0, curV, value, depth, pairIndex, ref foundPairList, ref pairPathList, bFindAll)
                    || bFindAll)
                {
                    if (!FindPairHori(Mathf.Min(curH + 1, MapHCount - 1), MapHCount - 1, curV, value, depth, pairIndex, ref foundPairList, ref pairPathList, bFindAll)
                        || bFindAll)
                    {
                        if (!FindPairVert(curH, Mathf.Max(curV - 1, 0), 0, value, depth, pairIndex, ref foundPairList, ref pairPathList, bFindAll)
                            || bFindAll)
                        {
                            if (!FindPairVert(curH, Mathf.Min(curV + 1, MapVCount - 1), MapVCount - 1, value, depth, pairIndex, ref foundPairList, ref pairPathList, bFindAll)
                                || bFindAll)
                            {
                                return;
                            }
                        }
                    }
                }
            }
            else
            {
                if (!FindPairHori(Mathf.Min(curH + 1, MapHCount - 1), MapHCount - 1, curV, value, depth, pairIndex, ref foundPairList, ref pairPathList, bFindAll)
                    || bFindAll)
                {
                    if (!FindPairHori(Mathf.Max(curH - 1, 0), 0, curV, value, depth, pairIndex, ref foundPairList, ref pairPathList, bFindAll)
                        || bFindAll)
                    {
                        if (!FindPairVert(curH, Mathf.Max(curV - 1, 0), 0, value, depth, pairIndex, ref foundPairList, ref pairPathList, bFindAll)
                            || bFindAll)
                        {
                            if (!FindPairVert(curH, Mathf.Min(curV + 1, MapVCount - 1), MapVCount - 1, value, depth, pairIndex, ref foundPairList, ref pairPathList, bFindAll)
                                || bFindAll)
                            {
                                return;
                            }
                        }
                    }
                }
            }
        }
    }

    List<PairIndex> foundPairList = new List<PairIndex>();
    List<PairIndex> pairPathList = new List<PairIndex>();

    public bool FindPairHori(int startH, int endH, int v, int value, int depth, PairIndex ignorePair, ref List<PairIndex> foundPairList, ref List<PairIndex> parentPairs, bool bFindAll)
    {
        if(MaxTraceDepth < depth)
        {
            return false;
        }

        List<PairIndex> pathList = bFindAll? null : new List<PairIndex>();

        bool bPlus = startH < endH;
        while(bPlus? startH <= endH : endH <= startH)
        {
            if(mapArray[v, startH] == Block.InvalidIndex) //비어있음
            {
                if (!bFindAll)
                {
                    pathList.Add(new PairIndex(startH, v, Block.InvalidIndex));
                }

                bool bFound = false;

                //현재 블록 상단 확인
                bFound = FindPairVert(startH, Mathf.Max(v - 1, 0), 0, value, depth + 1, ignorePair, ref foundPairList, ref parentPairs, bFindAll);
                if (bFound && !bFindAll)
                {
                    if (!bFindAll && parentPairs != null)
                    {
                        parentPairs.InsertRange(0, pathList);
                    }

                    return true;
                }

                //현재 블록 하단 확인
                bFound = FindPairVert(startH, Mathf.Min(v + 1, MapVCount - 1), MapVCount - 1, value, depth + 1, ignorePair, ref foundPairList, ref parentPairs, bFindAll);
                if (bFound && !bFindAll)
                {
                    if (!bFindAll && parentPairs != null)
                    {
                        parentPairs.InsertRange(0, pathList);
                    }

                    return true;
                }
            }
            else if(mapArray[v, startH] == value) //찾음
            {
                if (ignorePair.h != startH || ignorePair.v != v)
                {
                    if (mapArray[v, startH] != Block.FixedIndex)
                    {
                        if (!bFindAll && parentPairs != null)
                        {
                            parentPairs.InsertRange(0, pathList);
                        }

                        foundPairList.Add(new PairIndex(startH, v, value));

                        if (bFindAll)
                        {
                            mapArray[v, startH] = Block.InvalidIndex;
                        }

                        return true;
                    }
                }

                return false;
            }
            else
            {
                return false;
            }

            startH = bPlus? startH + 1 : startH - 1;
        }

        return false;
    }

    public bool FindPairVert(int h, int startV, int endV, int value, int depth, PairIndex ignorePair, ref List<PairIndex> foundPairList, ref List<PairIndex> parentPairs, bool bFindAll)
    {
        if (MaxTraceDepth < depth)
        {
            return false;
        }

        List<PairIndex> pathList = bFindAll ? null : new List<PairIndex>();

        bool bPlus = startV < endV;
        while (bPlus ? startV <= endV : endV <= startV)
        {
            if (mapArray[startV, h] == Block.InvalidIndex)
            {
                if (!bFindAll)
                {
                    pathList.Add(new PairIndex(h, startV, Block.InvalidIndex));
                }

                bool bFound = false;

                //현재 블록 좌측 확인
                bFound = FindPairHori(Mathf.Max(h - 1, 0), 0, startV, value, depth + 1, ignorePair, ref foundPairList, ref parentPairs, bFindAll);
                if (bFound && !bFindAll)
                {
                    if (!bFindAll && parentPairs != null)
                    {
                        parentPairs.InsertRange(0, pathList);
                    }

                    return true;
                }

                //현재 블록 우측 확인
                bFound = FindPairHori(Mathf.Min(h + 1, MapHCount-1), MapHCount - 1, startV, value, depth + 1, ignorePair, ref foundPairList, ref parentPairs, bFindAll);
                if (bFound && !bFindAll)
                {
                    if (!bFindAll && parentPairs != null)
                    {
                        parentPairs.InsertRange(0, pathList);
                    }

                    return true;
                }
            }
            else if (mapArray[startV, h] == value)
            {
                if (ignorePair.h != h || ignorePair.v != startV)
                {
                    if (mapArray[startV, h] != Block.FixedIndex)
                    {
                        if (!bFindAll && parentPairs != null)
                        {
                            parentPairs.InsertRange(0, pathList);
                        }

                        foundPairList.Add(new PairIndex(h, startV, value));

                        if (bFindAll)
                        {
                            mapArray[startV, h] = Block.InvalidIndex;
                        }

                        return true;
                    }
                }

                return false;
            }
            else
            {
                return false;
            }

            startV = bPlus ? startV + 1 : startV - 1;
        }

        return false;
    }

    public bool IsPair(Block block0, Block block1)
    {
        if (!block0.IsValidIndex() || !block1.IsValidIndex())
        {
            return false;
        }

        //맵배열 생성
        for (int v = 0; v < MapVCount; v++)
        {
            for (int h = 0; h < MapHCount; h++)
            {
                Block block = blockList[v, h];
                if (block.IsEmpty)
                {
                    mapArray[v, h] = Block.InvalidIndex;
                }
                else if (block.IsFixed)
                {
                    mapArray[v, h] = Block.FixedIndex;
                }
                else
                {
                    mapArray[v, h] = block.Index;
                }
            }
        }

        FindPair(new PairIndex(block0.h, block0.v, block0.Index), false, false, true);

        foreach (PairIndex pair in foundPairList)
        {
            if (pair.h == block1.h && pair.v == block1.v && pair.value == block1.Index)
            {
                GetPath(block0, block1);

                return true;
            }
        }

        return false;
    }
    
    public bool GetPath(Block block0, Block block1)
    {
        if (!block0.IsValidIndex() || !block1.IsValidIndex())
        {
            return false;
        }

        int value = block0.Index;

        for (int v = 0; v < MapVCount; v++)
        {
            for (int h = 0; h < MapHCount; h++)
            {
                Block block = blockList[v, h];
                if (block.IsEmpty)
                {
                    mapArray[v, h] = Block.InvalidIndex;
                }
                else if (block.IsFixed)
                {
                    mapArray[v, h] = Block.FixedIndex;
                }
                else if ((block0.h == h && block0.v == v) || (block1.h == h && block1.v == v))
                {
                    mapArray[v, h] = value;
                }
                else
                {
                    mapArray[v, h] = -5;
                }
            }
        }

        FindPair(new PairIndex(block0.h, block0.v, block0.Index), block0.v < block1.v, block0.h < block1.h, false);

        return false;
    }


    public PairIndex[] GetHintBlocks()
    {
        //맵배열 생성
        for (int v = 0; v < MapVCount; v++)
        {
            for (int h = 0; h < MapHCount; h++)
            {
                Block block = blockList[v, h];
                if (block.IsEmpty)
                {
                    mapArray[v, h] = Block.InvalidIndex;
                }
                else if (block.IsFixed)
                {
                    mapArray[v, h] = Block.FixedIndex;
                }
                else
                {
                    mapArray[v, h] = block.Index;
                }
            }
        }

        List<PairIndex> hintPairList = new List<PairIndex>();

        int num = 0;
        for (int v = 0; v < MapVCount; v++)
        {
            for (int h = 0; h < MapHCount; h++)
            {
                int value = mapArray[v, h];
                if (mapArray[v, h] == Block.InvalidIndex || mapArray[v, h] == Block.FixedIndex)
                {
                    continue;
                }

                PairIndex ignorePair = new PairIndex(h, v, value);

                FindPair(ignorePair, false, false, false);
                if (0 < foundPairList.Count())
                {
                    hintPairList.Add(ignorePair);

                    hintPairList.Add(foundPairList[0]);
                    num++;
                    mapArray[v, h] = 10000 + num*2;

                    PairIndex foundIndex = foundPairList[0];
                    mapArray[foundIndex.v, foundIndex.h] = mapArray[v, h] + 1;

                    foundPairList.Clear();
                }
            }
        }
        
        if(0 < hintPairList.Count)
        {
            int randIndex = Random.Range(0, hintPairList.Count / 2);
            return new PairIndex[2] { hintPairList[randIndex * 2],
                                      hintPairList[(randIndex * 2) + 1]};
        }

        return null;
    }

    public int GetNumRemovableBlocks()
    {
        //맵배열 생성
        for (int v = 0; v < MapVCount; v++)
        {
            for (int h = 0; h < MapHCount; h++)
            {
                Block block = blockList[v, h];
                if (block.IsEmpty)
                {
                    mapArray[v, h] = Block.InvalidIndex;
                }
                else if (block.IsFixed)
                {
                    mapArray[v, h] = Block.FixedIndex;
                }
                else
                {
                    mapArray[v, h] = block.Index;
                }
            }
        }

        int num = 0;
        for (int v = 0; v < MapVCount; v++)
        {
            for (int h = 0; h < MapHCount; h++)
            {
                int value = mapArray[v, h];
                if (mapArray[v, h] == Block.InvalidIndex)
                {
                    continue;
                }

                PairIndex ignorePair = new PairIndex(h, v, value);

                FindPair(ignorePair, false, false, false);
                if (0 < foundPairList.Count())
                {
                    num++;
                    mapArray[v, h] = 10000 + num * 2;

                    PairIndex foundIndex = foundPairList[0];
                    mapArray[foundIndex.v, foundIndex.h] = mapArray[v, h] + 1;

                    foundPairList.Clear();
                }
            }
        }
        return num*2;
    }

    int[,] mapArray;

    public Block GetBlock(int h, int v)
    {
        return blockList[v, h];
    }

    public Block GetBlock(PairIndex pi)
    {
        return blockList[pi.v, pi.h];
    }

    public void ClearAllCoroutines()
    {
        for (int v = 0; v < MapVCount; v++)
        {
            for (int h = 0; h < MapHCount; h++)
            {
                blockList[v, h].StopAllCoroutines();
            }
        }
    }
}
