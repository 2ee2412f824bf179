/*
 * Holds the catalogues of skins, shirts, pants, hats and face props and hands out outfit choices
 * as integer indices into them. One instance survives scene loads. Awake stamps each entry's index
 * field and orders shirts and pants by unlock level. Hat and face lists can be rebuilt from
 * OutfitProp arrays, and shirt and pant lists from textures. Lookups then match on the stored
 * index field rather than the array position.
 */
using UnityEngine;
using System;

public class OutfitManager: MonoBehaviour
{

    public enum OutfitPartType{
        Skin,
        Head,
        Face,
        Torso,
        Legs
    }

    [Serializable]
    public class OutfitPartInfo{
        [SerializeField]
        public string name;
        [SerializeField]
        public OutfitPartType type;
        [SerializeField]
        public Texture2D texture;
        [SerializeField]
        public Color previewColor;
        [SerializeField]
        public int unlockLevel = 1;
        /// <summary>
        /// Lookup key used by the Get methods; after sorting it can differ from the entry's
        /// position in its array.
        /// </summary>
        [SerializeField]
        public int index;
    }

    [Serializable]
    public class OutfitPropInfo : OutfitPartInfo
    {
        [SerializeField]
        public OutfitProp prop;
        [SerializeField]
        public Vector3 offset;
        [SerializeField]
        public Vector3 rotation;
    }


    public OutfitPartInfo[] skins;
    public OutfitPartInfo[] shirts;
    public OutfitPartInfo[] pants;
    public  OutfitPropInfo[] hats;
    public OutfitPropInfo[] faceProps;


    /// <summary>
    /// The first OutfitManager to wake is kept. Any later one destroys its own GameObject before
    /// touching this, so the catalogue arrays are not re-sorted.
    /// </summary>
    public static OutfitManager instance { get; private set; }

    void Awake()
    {
        if (instance != null) {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);

        SortLists();
    }

    /// <summary>
    /// Stamps every entry of the four lists with its position. Only shirts and pants are then
    /// reordered; hats and face props keep their stamped positions as keys.
    /// </summary>
    private void SortLists(){
        
        for (int i = 0; i < shirts.Length; i++) {
            shirts[i].index = i;
        }
        for (int i = 0; i < pants.Length; i++) {
            pants[i].index = i;
        }

        for (int i = 0; i < hats.Length; i++) {
            hats[i].index = i;
        }
        for (int i = 0; i < faceProps.Length; i++) {
            faceProps[i].index = i;
        }
            
        shirts = Sort(shirts);
        pants = Sort(pants);
    }

    /// <summary>
    /// Works on a copy of the array, so the passed-in array's order is untouched, though the shared
    /// entries get new index values. Each swap of two neighbours restarts the scan from the front.
    /// The scan uses strict greater-than, so equal levels keep their order. Example: levels [2,1,1]
    /// become [1,2,1], then [1,1,2], after which a pass finds no swap and the loop ends.
    /// </summary>
    private OutfitPartInfo[] Sort(OutfitPartInfo[] data){

        OutfitPartInfo[] temp = new OutfitPartInfo[data.Length];
        for (int i = 0; i < data.Length; i++) {
            temp[i] = data[i];
        }
            
        bool sorted = false;

        while(!sorted){
            sorted = true;
            for (int i = 0; i < temp.Length-1; i++) {

                int index = i + 1;
                if (temp[i].unlockLevel > temp[index].unlockLevel) {
                    var ref1 = temp[i];
                    var ref2 = temp[index];
                    temp[i] = ref2;
                    temp[index] = ref1;
                    sorted = false;
                    break;
                }
            }
        }

        // Renumbers keys to match the sorted order, so index 0 is the lowest unlock level.
        for (int i = 0; i < temp.Length; i++) {
            temp[i].index = i;
        }

        return temp;
    }


    /// <summary>
    /// Selection by repeatedly taking the lowest unlockLevel. The input array is emptied to nulls
    /// as items are taken. Index fields are not renumbered.
    /// </summary>
    private OutfitPropInfo[] SortProps(OutfitPropInfo[] data){

        OutfitPropInfo[] temp = new OutfitPropInfo[ data.Length ];

        int counter = 0;
        while (counter < data.Length) {

            int level = int.MaxValue; //start at huge number
            int index = -1;
            for (int i = 0; i < data.Length; i++) {
                if (data [i] != null) {

                    // Refreshes each remaining entry's offset and rotation from its prop on every
                    // pass.
                    data [i].offset = data[i].prop.offset;
                    data [i].rotation = data[i].prop.rotation;

                    // With <=, the last of equal levels wins. For example, levels [3,1,1] come out
                    // as the third, then the second, then the first entry.
                    if (data [i].unlockLevel <= level) {
                        level = data [i].unlockLevel;
                        index = i;
                    }
                }
            }

            temp[counter++] = data [index];
            data [index] = null;
        }

        return temp;
    }

    public OutfitPartInfo GetShirt(int index){
        for (int i = 0; i < shirts.Length; i++) {
            if (shirts [i].index == index) {
                return shirts [i];
            }
        }

        // With no matching key the first entry is returned; an empty array makes this throw.
        return shirts[0];
    }

    public OutfitPartInfo GetPants(int index){
        for (int i = 0; i < pants.Length; i++) {
            if (pants [i].index == index) {
                return pants [i];
            }
        }

        return pants[0];
    }

    public  OutfitPropInfo GetHat(int index){
        for (int i = 0; i < hats.Length; i++) {
            if (hats [i].index == index) {
                return hats [i];
            }
        }

        return hats[0];
    }

    public OutfitPropInfo GetFace(int index){
        for (int i = 0; i < faceProps.Length; i++) {
            if (faceProps [i].index == index) {
                return faceProps[i];
            }
        }

        return faceProps[0];
    }

    /// <summary>
    /// Random.Range with integers excludes the upper bound, so the results are array positions, not
    /// index keys.
    /// </summary>
    public void GetRandomOutfit(out int skin, out int head, out int face, out int upper, out int lower){
        skin = UnityEngine.Random.Range (0, skins.Length);
        // The lower bound of -1 lets head and face come out as -1, a value that is not an array
        // position.
        head = UnityEngine.Random.Range (-1, hats.Length);
        face = UnityEngine.Random.Range (-1, faceProps.Length);

        // Rolls run 0 to 99, so 91 to 99 give upper = -1, about 9% of the time.
        if (UnityEngine.Random.Range(0,100) > 90) {
            upper = -1;
        }else{
            upper = UnityEngine.Random.Range (0, shirts.Length);
        }

        // Only a roll of 99 gives lower = -1, about 1% of the time.
        if (UnityEngine.Random.Range(0,100) > 98) {
            lower = -1;
        }else{
            lower = UnityEngine.Random.Range(0, pants.Length);
        }
    }

    /// <summary>
    /// Unlike GetRandomOutfit, returns the index keys of the chosen entries and never -1 for head,
    /// face, upper or lower.
    /// </summary>
    public void GetPlayerStartOutfit(out int skin, out int head, out int face, out int upper, out int lower){

        skin = UnityEngine.Random.Range(0, skins.Length);

        int h = UnityEngine.Random.Range(0, hats.Length);
        // Redraws until the hat's unlockLevel is 1 or lower. Each list needs at least one such
        // entry, or the drawing never stops.
        while (hats[h].unlockLevel > 1) {
            h = UnityEngine.Random.Range(0, hats.Length);
        }

        int f = UnityEngine.Random.Range(0, faceProps.Length);
        while (faceProps[f].unlockLevel > 1) {
            f = UnityEngine.Random.Range(0, faceProps.Length);
        }

        int u = UnityEngine.Random.Range(0, shirts.Length);
        while (shirts[u].unlockLevel > 1) {
            u = UnityEngine.Random.Range(0, shirts.Length);
        }

        int l = UnityEngine.Random.Range(0, pants.Length);
        while (pants[l].unlockLevel > 1) {
            l = UnityEngine.Random.Range(0, pants.Length);
        }

        head = hats[h].index;
        face = faceProps[f].index;
        upper = shirts[u].index;
        lower = pants[l].index;
    }


    public void AddHeadProp(OutfitProp prop){
        OutfitPropInfo[] temp = new OutfitPropInfo[hats.Length + 1];
        hats.CopyTo(temp, 0);
        // The new entry's key is its position at the end of the grown array. Its offset and
        // rotation stay zero until SortProps copies them from the prop.
        temp[hats.Length] = new OutfitPropInfo{ name = prop.friendlyName, type = prop.partType, unlockLevel = prop.unlockLevel, prop = prop, index = hats.Length };
        hats = temp;
    }

    public void AddFaceProp(OutfitProp prop){
        OutfitPropInfo[] temp = new OutfitPropInfo[faceProps.Length + 1];
        faceProps.CopyTo(temp, 0);
        temp[faceProps.Length] = new OutfitPropInfo{ name = prop.friendlyName, type = prop.partType, unlockLevel = prop.unlockLevel, prop = prop, index = faceProps.Length };
        faceProps = temp;
    }

    public void UpdateHatPrefabs(OutfitProp[] _hats){
        // Starts from an empty array so that each prop in turn is appended by AddHeadProp.
        hats = new OutfitPropInfo[0];
        for (int i = 0; i < _hats.Length; i++) {
            AddHeadProp(_hats[i]);
        }
        // Orders the rebuilt list by unlock level while keeping the keys assigned during
        // appending.
        hats = SortProps(hats);
    }

    public void UpdateFacePrefabs(OutfitProp[] _face){
        faceProps = new OutfitPropInfo[0];
        for (int i = 0; i < _face.Length; i++) {
            AddFaceProp(_face[i]);
        }
        faceProps = SortProps(faceProps);
    }


    /// <summary>
    /// Entries built here keep the default unlockLevel of 1 and are not sorted.
    /// </summary>
    public void UpdatePantsTextures(Texture2D[] _pants){
        pants = new OutfitPartInfo[_pants.Length];
        for (int i = 0; i < _pants.Length; i++) {
            pants[i] = new OutfitPartInfo{ name = _pants[i].name, type = OutfitPartType.Legs, texture = _pants[i], index = i };
        }
    }

    public void UpdateShirtsTextures(Texture2D[] _shirts){
        shirts = new OutfitPartInfo[_shirts.Length];
        for (int i = 0; i < _shirts.Length; i++) {
            shirts[i] = new OutfitPartInfo{ name = _shirts[i].name, type = OutfitPartType.Torso, texture = _shirts[i], index = i };
        }
    }



}
