/*
 * Builds the store that matches the configured store name. Any name other than Google or Apple
 * gets the no-op DefaultStore.
 */
namespace lanraro.scripts.logic.storefactory {
    using autoload;
    
    public static class StoreCreator {
        public static Store Create()  {
            switch (C.BaseInfo.StoreName) {
                case StoreName.Google:
                    return new GoogleStore();
                case StoreName.Apple:
                    return new AppleStore();
            }

            return new DefaultStore();
        }
    }
}
