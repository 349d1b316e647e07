namespace A {
    internal class ZOE : YOE {
        public ZOE(VOE album, YOE.XOE data)
            :  base(album, data) {
        }
    }
}
